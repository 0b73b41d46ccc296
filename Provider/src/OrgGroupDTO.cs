/*
 * Describes a group within a site, optionally tied to a term, program category, SptId and session,
 * and converts it to an OrgGroup entity.
 */
using System;

namespace Provider
{

	public class OrgGroupDTO
	{
		public int SiteId { get; set; }
		public int Id { get; set; }
		public string Name { get; set; }
		public string Color { get; set; }
		public int? TermId { get; set; }
		public int? ProgramCategoryId { get; set; }
		public int? SptId { get; set; }
		public int? SessionId { get; set; }
		public bool IsActive { get; set; }
		public DateTime UpdatedOn { get; set; }

		/// <summary>
		/// Uses the DTO's own SiteId and formats UpdatedOn with the round-trip "O" pattern.
		/// </summary>
		public OrgGroup GetOrgGroup() =>
			   new OrgGroup
			   {
				   SiteId = SiteId,
				   Id = Id,
				   Name = Name,
				   Color = Color,
				   TermId = TermId,
				   ProgramCategoryId = ProgramCategoryId,
				   SptId = SptId,
				   SessionId = SessionId,
				   IsActive = IsActive,
				   UpdatedOn = UpdatedOn.ToString("O")
			   };
	}
}
