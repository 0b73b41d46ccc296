/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Provider
{
    public class StringExtension
    {
        public StringExtension()
        {
        }
    }
}
