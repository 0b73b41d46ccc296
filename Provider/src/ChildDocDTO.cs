/*
 * Holds one document record for a child and converts it to a ChildDoc, filling the site from
 * App.CurrentSite or from an explicit siteId.
 */
namespace Provider
{
	public class ChildDocDTO
	{
		public int Id { get; set; }

		public int ChildId { get; set; }

		public int DocTypeId { get; set; }

		public string FileName { get; set; }

		public string Name { get; set; }

		public bool IsActive { get; set; }

		public string UpdatedOn { get; set; }

		public ChildDoc GetChildDoc()
		{
			return GetChildDoc(App.CurrentSite.Id);
		}

		public ChildDoc GetChildDoc(int siteId)
		{
			return new ChildDoc
			{
				Id = Id,
				SiteId = siteId,
				ChildId = ChildId,
				DocTypeId = DocTypeId,
				FileName = FileName,
				Name = Name,
				UpdatedOn = UpdatedOn,
				IsActive = IsActive
			};
		}
	}
}
