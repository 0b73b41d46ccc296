/*
 * Neither member is 0, so the default value is unnamed.
 */
namespace Provider
{
    public enum GenderTypeEnum
    {
        MALE=13,
        FEMALE=14
    }
}
