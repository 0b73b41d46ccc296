/*
 * Numbers each attendance action with a fixed explicit value: sign-in and sign-out by roll call,
 * signature, PIN or QR, plus absences, clears, pickups, deliveries, staff sign-in and head counts.
 */
namespace Provider
{
    public enum ActionTypeEnum
    {
        RollCallIn = 1,
        RollCallOut = 2,
        SignatureIn = 3,
        SignatureOut = 4,
        PinIn = 5,
        PinOut = 6,
        QrIn = 7,
        QrOut = 8,
        Absent = 9,
        SignInClear = 10,
        SignOutClear = 11,

        DriverPickup = 12,
        DriverAbsent = 13,
        OnsitePickup = 14,
        OnsiteAbsent = 15,
        PickupClear = 16,

        StaffSignIn = 17,
        StaffSignOut = 18,

        UpdateMissingSignature = 19,

        PickupIn = 20,
        PickupOut = 21,
        PickupInClear = 22,
        PickupOutClear = 23,
        PickupAbsent = 24,

        DeliveryIn = 25,
        DeliveryOut = 26,
        DeliveryInClear = 27,
        DeliveryOutClear = 28,
        DeliveryAbsent = 29,

        HeadCountOnSite = 30,
        HeadCountDriverPickup = 31,
        HeadCountDriverDropOff = 32,

        /// <summary>
        /// The values jump from 43 to 51, so casting 33 through 50 gives a value with no named
        /// member.
        /// </summary>
        SignatureInTemperature = 51
    }
}
