/*
 * Flat record of a person allowed or refused pickup of a child. It holds names, three phone
 * numbers, custody and relation details and an apply-to-all flag. It has no conversion method, so
 * callers read its properties directly.
 */
namespace Provider
{
	public class AuthorizedPickupDTO
	{	
		public int ParentId { get; set; }
		public int ChildId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Landline { get; set; }	
		public string Mobile { get; set; }
		public string Office { get; set; }
		public bool CanPickup { get; set; }
		public string Note { get; set; }
		public bool IsCYFs { get; set; }
		public string CYFsInfo { get; set; }
		public bool IsInCustody { get; set; }
		public string CustodyInfo { get; set; }
		public string SocialWorkerId { get; set; }
		public bool IsApplyToAll { get; set; }
		public string Relation { get; set; }
		public string OtherRelation { get; set; }
	}
}
