/*
 * Two pickup states; NonAuthorised is 0, the type's default.
 */
namespace Provider
{
    public enum CanPickupEnum
    {
        NonAuthorised,
        Authorised
    }
}
