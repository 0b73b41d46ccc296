namespace Provider
{
    /// <summary>
    /// A filter for child lists: the org group, then age and gender.
    /// </summary>
    public class FilterModel
    {
        public BasicFilter Basic { get; set; }
        public OrgGroup OrgGroup { get; set; }
    }

    /// <summary>
    /// The filter the user chose on FilterPage (App.CurrentFilter); OrgGroup is the group Group names.
    /// </summary>
    public class UserFilterModel
    {
        public GroupFilter Group { get; set; }
        public BasicFilter Basic { get; set; }
        public OrgGroup OrgGroup => new FilterBLL().GetOrgGroup(Group);
    }
}
