/*
 * Holds a display label for each synchronised entity kind and maps EntityIDEnum values to those
 * labels.
 */
namespace Provider
{
	public class EntityType
	{
		#region public fields
		public static readonly string ChildProfile = "Child Profile";
		public static readonly string Contact = "Contact";
		public static readonly string DynamicField = "Additional Data";
		public static readonly string Parent = "Parent";
		public static readonly string ParentNote = "Parent Note";
		public static readonly string ChildContact = "Child Contact";
		public static readonly string MedicalCondition = "Medical Condition";
		public static readonly string ChildMedicalDoc = "Child Medical Document";
		public static readonly string CustodyDoc = "Custody Document";
		public static readonly string Attendance = "Attendance";
		public static readonly string MissingSignature = "MissingSignature";
		public static readonly string Grouping = "Grouping";
		public static readonly string ChildGroup = "Child Group";
		public static readonly string FeederSchool = "Feeder School";
		public static readonly string SiteNote = "Site Notes";
		public static readonly string StaffRoster = "Staff Roster";

		#endregion public fields
		#region public methods
		/// <summary>
		/// Most labels follow the enum name, with a few exceptions: ChildGrouping gives "Child
		/// Group", DynamicField gives "Additional Data" and SiteNote gives "Site Notes". Any id
		/// without a case, including a newly added enum member, gives an empty string, so a new
		/// EntityIDEnum value needs its own case here.
		/// </summary>
		public static string GetType(EntityIDEnum id)
		{
			switch (id)
			{
				case EntityIDEnum.ChildProfile:
					return ChildProfile;
				case EntityIDEnum.Contact:
					return Contact;
				case EntityIDEnum.Parent:
					return Parent;
				case EntityIDEnum.ParentNote:
					return ParentNote;
				case EntityIDEnum.ChildContact:
					return ChildContact;
				case EntityIDEnum.MedicalCondition:
					return MedicalCondition;
				case EntityIDEnum.ChildMedicalDoc:
					return ChildMedicalDoc;
				case EntityIDEnum.CustodyDoc:
					return CustodyDoc;
				case EntityIDEnum.Attendance:
					return Attendance;
				case EntityIDEnum.MissingSignature:
					return MissingSignature;
				case EntityIDEnum.Grouping:
					return Grouping;
				case EntityIDEnum.ChildGrouping:
					return ChildGroup;
				case EntityIDEnum.FeederSchool:
					return FeederSchool;
				case EntityIDEnum.SiteNote:
					return SiteNote;
				case EntityIDEnum.StaffRoster:
					return StaffRoster;
				case EntityIDEnum.DynamicField:
					return DynamicField;
				default:
					return "";
			}
		}
		#endregion public methods
	}
}
