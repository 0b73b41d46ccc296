/*
 * Carries a note about a child together with its own SiteId, so GetChildNote copies all fields
 * straight across without consulting the current site.
 */
using System;

namespace Provider
{
	public class ChildNoteDTO
	{
		public int Id { get; set; }
		public int ChildId { get; set; }
		public int SiteId { get; set; }
		public string Note { get; set; }
		public bool IsActive { get; set; }
		public DateTime CreatedOn { get; set; }
		public DateTime UpdatedOn { get; set; }

		public ChildNote GetChildNote() =>
			new ChildNote
			{
				Id = Id,
				ChildId = ChildId,
				SiteId = SiteId,
				Note = Note,
				IsActive = IsActive,
				CreatedOn = CreatedOn,
				UpdatedOn = UpdatedOn
			};
	}
}
