/*
 * Holds a site note as received and converts it into two local types, SiteNote and SiteNoteModel,
 * by copying the same fields.
 */
using System;
using Xamarin.Forms;

namespace Provider
{
    public class SiteNoteDTO
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public int? ProgramCategoryId { get; set; }
        public DateTime? Date { get; set; }
        public DateTime UpdatedOn { get; set; }
        public string Notes { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// UpdatedOn becomes a round-trip "O" string, which keeps the full date, time and kind as
        /// text.
        /// </summary>
        public SiteNote GetSiteNote() {
            return new SiteNote {
                Id = Id,
                SiteId = SiteId,
                ProgramCategoryId = ProgramCategoryId,
                Date = Date,
                UpdatedOn = UpdatedOn.ToString("O"),
                Notes = Notes,
                IsActive = IsActive
            };
        }

        /// <summary>
        /// Builds the other target type with exactly the same field values as GetSiteNote.
        /// </summary>
        public SiteNoteModel GetSiteNoteModel()
        {
            return new SiteNoteModel
            {
                Id = Id,
                SiteId = SiteId,
                ProgramCategoryId = ProgramCategoryId,
                Date = Date,
                UpdatedOn = UpdatedOn.ToString("O"),
                Notes = Notes,
                IsActive = IsActive
            };
        }
    }
}
