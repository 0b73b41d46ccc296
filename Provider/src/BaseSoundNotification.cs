/*
 * Abstract base for sound notifications; subclasses implement Play.
 */
namespace Provider
{
    public abstract class BaseSoundNotification
    {
        public abstract void Play();
    }
}
