/*
 * Contact kinds with sparse explicit values; Staff is negative.
 */
namespace Provider
{
    public enum ContactTypeEnum
    {
        Parent = 0,
        SecondaryParent = 10,
        EmergencyContact1 = 11,
        EmergencyContact2 = 12,
        Pickup = 100023,
        Staff = -1
    }
}
