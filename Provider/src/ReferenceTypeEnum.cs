/*
 * Reference categories for head counts, absences and non-pickups, numbered 0 to 8.
 */
namespace Provider
{
    public enum ReferenceTypeEnum
    {
        /// <summary>
        /// None is 0, so it is also the default value.
        /// </summary>
        None = 0,
        OnSiteHeadCountName = 1,
        OnSiteHeadCountAbsent = 2,
        AbsentReason = 3,
        NonPickupReason = 4,
        PickupHeadCountName = 5,
        PickupHeadCountAbsent = 6,
        DropOffHeadCountName = 7,
        DropOffHeadCountAbsent = 8,
    }
}
