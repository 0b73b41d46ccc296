/*
 * Holds, with no logic, a record's ids for itself, its site, child, contact, child-contact pair
 * and document type, plus a key, file and display names, an update-time string and an active flag.
 */
using System.Windows.Input;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Provider
{
    public class ChildContactDocModel
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Key { get; set; }
        public int ChildContactId { get; set; }
        public int ChildId { get; set; }
        public int ContactId { get; set; }
        public int DocTypeId { get; set; }
        public string FileName { get; set; }
        public string Name { get; set; }
        public string UpdatedOn { get; set; }
        public bool IsActive { get; set; }
    }
}
