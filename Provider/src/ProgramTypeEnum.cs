/*
 * Program types numbered 1145 to 1148; no member is 0.
 */
namespace Provider
{
    public enum ProgramTypeEnum
    {
        Regular = 1145,
        Holiday = 1146,
        Class = 1147,
        Camp = 1148
    }
}
