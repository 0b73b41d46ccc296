/*
 * Staff clock actions; ClockIn is 0 and the default value.
 */
namespace Provider
{
    public enum StaffClockActionId
    {
        ClockIn = 0,
        ClockOut =1,
        Closed = 2
    }
}
