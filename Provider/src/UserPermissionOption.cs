/*
 * Lists the permission key strings for each feature. Several differ from their field names, such
 * as SignIn being "ChildAttendance" and ClockInOut being "Timesheet".
 */
namespace Provider
{
	public class UserPermissionOption
	{
		#region public fields
		public static readonly string ChildPickup = "ChildPickUp";
		public static readonly string SignIn = "ChildAttendance";
		public static readonly string SignOut = "ChildSignOut";
		public static readonly string HeadCount = "HeadCount";
		public static readonly string DailySummary = "DailyReport";
		public static readonly string AddNotes = "AddNotes";
		public static readonly string BookingRegular = "ParentManagement";
		public static readonly string BookingExpress = "ExpressBooking";
		public static readonly string BookingManager = "BookingConfirmation";
		public static readonly string ClockInOut = "Timesheet";
		public static readonly string Staff = "Roster";
		public static readonly string Oscar = "OscarDeclarationForm";
		public static readonly string ChildManagement = "ChildManagement";
		/// <summary>
		/// These three are read from AppResources when the class is first initialised. They are
		/// localised text rather than fixed keys, and they keep the value they had at that moment.
		/// </summary>
		public static readonly string Data = AppResources.labelData;
		public static readonly string Settings = AppResources.labelSetting;
		public static readonly string SmsEmergency = AppResources.labelSmsEmergency;
		#endregion public fields
	}
}
