/*
 * Exposes one read-only flag telling whether locking is allowed.
 */
namespace Provider
{
    public interface ILockable
    {
        bool IsLockAllowed { get; }
    }
}
