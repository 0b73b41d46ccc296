/*
 * Holds the contact type label strings and maps numeric contact types onto them; ContactBLL
 * compares contacts against these exact labels.
 */
namespace Provider
{
	public static class ContactType
	{
		#region public fields
		public static readonly string Parent = "Parent/Guardian 1";
		public static readonly string SecondaryParent = "Parent/Guardian 2";
		public static readonly string EmergencyContact = "Emergency Contact";
		public static readonly string AuthorisedPickup = "Authorised Pickup";
		public static readonly string NonAuthorisedPickup = "Non-Autorised Pickup";
		public static readonly string Staff = "Staff";
		public static readonly string Inactive = "Inactive";
		#endregion public fields

		#region public methods
		/// <summary>
		/// Both emergency slots share one label. For Pickup, canPickup true gives AuthorisedPickup,
		/// false gives NonAuthorisedPickup and null gives Inactive; unlisted types give null.
		/// </summary>
		public static string Get(int type, bool? canPickup)
		{
			switch (type)
			{
				case (int)ContactTypeEnum.Staff:
					return Staff;
				case (int)ContactTypeEnum.Parent:
					return Parent;
				case (int)ContactTypeEnum.SecondaryParent:
					return SecondaryParent;
				case (int)ContactTypeEnum.EmergencyContact1:
				case (int)ContactTypeEnum.EmergencyContact2:
					return EmergencyContact;
				case (int)ContactTypeEnum.Pickup:
					return canPickup.GetValueOrDefault() ? AuthorisedPickup : (!canPickup.HasValue ? Inactive : NonAuthorisedPickup);
				default:
					return null;
			}
		}
		#endregion public methods
	}
}
