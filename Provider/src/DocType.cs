/*
 * No member is 0, so default(DocType) has no name.
 */
namespace Provider
{
    public enum DocType
    {
        ChildMedicalDoc = 1,
        ChildContactCustodyDoc = 2
    }
}
