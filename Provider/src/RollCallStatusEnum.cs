/*
 * Roll call states; Unaccouted is 0, and each batch variant has its own value.
 */
namespace Provider
{
    public enum RollCallStatusEnum
    {
        Unaccouted =0,
        SignedIn =1,
        SignedInBatch=2,
        Absent=3,
        AbsentBatch=4,
        In_SignedOut = 5,
        SignedOut =6,
        In_SignedOutBatch = 7,
        SignedOutBatch = 8
    }
}
