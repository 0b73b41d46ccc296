/*
 * Sign-in methods numbered 1140 to 1142; no member is 0.
 */
namespace Provider
{
    public enum SignInOutMethodEnum
    {
        RollCall = 1140,
        Pin = 1141,
        Signature = 1142
    }
}
