using System;

namespace Provider
{
    /// <summary>
    /// A parent as the DAL reads it from Parent; shown like a contact of type Parent.
    /// </summary>
    public class ParentModel : ContactModel
    {
        public int ContactId { get; set; }
        /// <summary>
        /// Stored as a string, as in Parent.
        /// </summary>
        public string ReviewDate { get; set; }
        public bool? HasMissingSignature { get; set; }
    }

    /// <summary>
    /// A note about a parent, shown while it has not expired.
    /// </summary>
    public class ParentNoteModel
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Key { get; set; }
        public int ParentId { get; set; }
        public string Note { get; set; }
        public DateTime NoteDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public bool IsActive { get; set; }
    }

    /// <summary>
    /// A dated note for the site (the SiteNote columns).
    /// </summary>
    public class SiteNoteModel
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public string Key { get; set; }
        public DateTime? Date { get; set; }
        public string UpdatedOn { get; set; }
        public int? ProgramCategoryId { get; set; }
        public string Notes { get; set; }
        public bool IsActive { get; set; }
    }
}
