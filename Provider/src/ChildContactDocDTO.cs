/*
 * Holds a document attached to a child-contact link and maps it to a ChildContactDoc entity. The
 * site id is stamped in at conversion, since the DTO carries none.
 */
namespace Provider
{
	public class ChildContactDocDTO
	{	
		public int Id { get; set; }

		public int ChildContactId { get; set; }

		public int ChildId { get; set; }

		public int ContactId { get; set; }

		public int DocTypeId { get; set; }

		public string Name { get; set; }

		public string FileName { get; set; }

		public string UpdatedOn { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Takes the site from App.CurrentSite; call the siteId overload when another site applies.
		/// </summary>
		public ChildContactDoc GetChildContactDoc()
		{
			return GetChildContactDoc(App.CurrentSite.Id);
		}

		public ChildContactDoc GetChildContactDoc(int siteId)
		{
			return new ChildContactDoc
			{
				Id = Id,
				SiteId = siteId,
				ChildContactId = ChildContactId,
				ChildId = ChildId,
				ContactId = ContactId,
				DocTypeId = DocTypeId,
				FileName = FileName,
				Name = Name,
				IsActive = IsActive,
				UpdatedOn = UpdatedOn
			};
		}
	}
}
