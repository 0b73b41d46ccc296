/*
 * Links a child to a group and converts the link to a ChildOrgGroup.
 */
using System;


namespace Provider
{
	public class ChildOrgGroupDTO
	{
		public int SiteId { get; set; }
		public int Id { get; set; }
		public int GroupId { get; set; }
		public int ChildId { get; set; }
		public bool IsActive { get; set; }
		public DateTime UpdatedOn { get; set; }

		/// <summary>
		/// UpdatedOn becomes a round-trip "O" string, keeping fractional seconds and the
		/// DateTimeKind marker.
		/// </summary>
		public ChildOrgGroup GetChildOrgGroup() =>
			new ChildOrgGroup
			{
				SiteId = SiteId,
				Id = Id,
				GroupId = GroupId,
				ChildId = ChildId,
				IsActive = IsActive,
				UpdatedOn = UpdatedOn.ToString("O")
			};
	}
}
