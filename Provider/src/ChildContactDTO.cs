/*
 * Carries one child-to-contact link and turns it into a ChildContact entity. It copies every
 * property and adds a site id, which the DTO itself does not hold.
 */
namespace Provider
{
	public class ChildContactDTO
	{
		public int Id { get; set; }

		public int ChildId { get; set; }

		public int ContactId { get; set; }

		public string Relation { get; set; }

		public bool? CanPickup { get; set; }

		public string ActionOnAppear { get; set; }

		public bool IsCYFs { get; set; }

		public string CYFsInfo { get; set; }

		public bool IsInCustody { get; set; }

		public string CustodyInfo { get; set; }

		public string SocialWorkerId { get; set; }

		public string UpdatedOn { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// Uses the site in App.CurrentSite, so that must be set before this overload is called;
		/// the siteId overload takes the site explicitly instead.
		/// </summary>
		public ChildContact GetChildContact()
		{
			return GetChildContact(App.CurrentSite.Id);
		}

		public ChildContact GetChildContact(int siteId)
		{
			return new ChildContact
			{
				SiteId = siteId,
				Id = Id,
				ActionOnAppear = ActionOnAppear,
				CanPickup = CanPickup,
				ChildId = ChildId,
				ContactId = ContactId,
				CustodyInfo = CustodyInfo,
				CYFsInfo = CYFsInfo,
				IsActive = IsActive,
				IsCYFs = IsCYFs,
				IsInCustody = IsInCustody,
				Relation = Relation,
				SocialWorkerId = SocialWorkerId,
				UpdatedOn = UpdatedOn
			};
		}
	}
}
