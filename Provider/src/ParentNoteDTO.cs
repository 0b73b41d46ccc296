/*
 * Holds a dated note about a parent, with an expiry, and converts it to a ParentNote entity.
 */
using System;

namespace Provider
{
	public class ParentNoteDTO
	{
		public int Id { get; set; }

		public int ParentId { get; set; }

		public string Note { get; set; }

		public DateTime NoteDate { get; set; }

		public DateTime ExpiryDate { get; set; }

		public string UpdatedOn { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Takes the site from App.CurrentSite; the overload below accepts it explicitly and copies
		/// the rest unchanged.
		/// </summary>
		public ParentNote GetParentNote()
		{
			return GetParentNote(App.CurrentSite.Id);
		}

		public ParentNote GetParentNote(int siteId)
		{
			return new ParentNote
			{
				Id = Id,
				SiteId = siteId,
				ParentId = ParentId,
				Note = Note,
				NoteDate = NoteDate,
				ExpiryDate = ExpiryDate,
				UpdatedOn = UpdatedOn,
				IsActive = IsActive,
			};
		}
	}
}
