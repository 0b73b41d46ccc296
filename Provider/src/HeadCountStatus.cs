/*
 * Head count states; Unaccounted is 0 and the default value.
 */
namespace Provider
{
    public enum HeadCountStatus
    {
       Unaccounted,
       Accounted,
       Absent
    }
}
