/*
 * Identifies entity kinds by fixed number, from 1 to 16.
 */
namespace Provider
{
    public enum EntityIDEnum
    {
        /// <summary>
        /// None is -1, while the default value 0 has no named member.
        /// </summary>
        None = -1,
        ChildProfile = 1,
        Contact = 2,
        Parent = 3,
        ParentNote = 4,
        ChildContact = 5,
        MedicalCondition = 6,
        ChildMedicalDoc = 7,
        CustodyDoc = 8,
        Attendance = 9,
        MissingSignature = 10,
        Grouping = 11,
        ChildGrouping=12,
        FeederSchool=13,
        SiteNote = 14,
        StaffRoster = 15,
        DynamicField = 16
    }
}
