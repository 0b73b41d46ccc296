namespace Provider
{
	public class DynamicFieldEntity
	{
		#region Enums/Fields/Props etc...
		public enum ContactAddressEntityNameType
		{
			None = -1,
			Primary = 1,
			Secondary = 2,
			Emergency1 = 3,
			Emergency2 = 4,
		}
		#endregion Enums/Fields/Props etc...
		#region Methods
		/// <summary>
		/// Maps a ContactTypeEnum value to an address slot. Any other type gives None (-1), which is
		/// not a usable slot.
		/// </summary>
		public static ContactAddressEntityNameType Get(int type)
		{
			switch (type)
			{
				case (int)ContactTypeEnum.Parent:
					return ContactAddressEntityNameType.Primary;
				case (int)ContactTypeEnum.SecondaryParent:
					return ContactAddressEntityNameType.Secondary;
				case (int)ContactTypeEnum.EmergencyContact1:
					return ContactAddressEntityNameType.Emergency1;
				case (int)ContactTypeEnum.EmergencyContact2:
					return ContactAddressEntityNameType.Emergency2;
				default:
					return ContactAddressEntityNameType.None;
			}
		}
		#endregion Methods
	}
}
