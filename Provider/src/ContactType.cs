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
		/// Maps a numeric contact type to its label; an unknown type returns null, so callers
		/// comparing labels must allow for null.
		/// </summary>
		public static string Get(int type, bool? canPickup)
		{
			switch (type)
			{
				case -1:
					return Staff;
				case 0:
					return Parent;
				case 10:
					return SecondaryParent;
				case 11:
				case 12:
					return EmergencyContact;
				// For pickup contacts: CanPickup true means authorised, null means inactive, and
				// false means non-authorised.
				case 100023:
					return canPickup.GetValueOrDefault() ? AuthorisedPickup : (!canPickup.HasValue ? Inactive : NonAuthorisedPickup);
				default:
					return null;
			}
		}
		#endregion public methods
	}
}
