/*
 * Holds, with no logic, a record's ids for itself, its site, child and document type, plus a key,
 * file and display names, an update-time string and an active flag.
 */
namespace Provider
{
    public class ChildDocModel
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Key { get; set; }
        public int ChildId { get; set; }
        public int DocTypeId { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
