/*
 * Holds the app's shared settings as static fields. These cover the server base address, taken
 * from the PROVIDER_ROOT environment variable when it is set, and the API, media and web paths
 * built from it. They also cover local media folder names, SMS labels and templates, date formats,
 * timing values and storage settings. Strings with {0}-style placeholders are string.Format
 * templates that callers fill in. Most fields are mutable, and the derived paths are computed
 * once, in declaration order, when the class is first initialised.
 */
using System;
using FFImageLoading;
using Plugin.Media.Abstractions;
namespace Provider
{
	#region Constants
	public static class Constants
	{

		#region General
		// app version
		public static string AppVersion = "3.9.11";
		public static int DatabaseLastVersion = 7;
		// Is Production
		public static bool IsProduction = true;

		// API Address
		public static string Root = Environment.GetEnvironmentVariable("PROVIDER_ROOT") ?? "https://app.childcare.example";
		/// <summary>
		/// Field initialisers run top to bottom, so Root must stay declared above every path that
		/// concatenates it. Otherwise those paths would be built from a null Root and lose the
		/// host. Reassigning Root later does not rebuild any of them.
		/// </summary>
		public static string ApiRoot = Root + "/api/v1";
		/// <summary>
		/// Notification endpoints use their own notifapi/v1 prefix instead of ApiRoot.
		/// </summary>
		public static string ApiNotifRoot = Root + "/notifapi/v1";
		public static string MobileUrl = Root + "/Mobile";
		/// <summary>
		/// The {0} here takes a media file name; ContactBLL formats it with a contact's PhotoName
		/// to download the photo.
		/// </summary>
		public static string MediaRoot = Root + "/Media/{0}";
		/// <summary>
		/// Formatting MediaRoot with a value that itself contains {0} gives another format string,
		/// Root + "/Media/ChildPdf/{0}", which is ready for a second string.Format with the file
		/// name. MediaCustodyRoot is built the same way.
		/// </summary>
		public static string MediaChildMedicalRoot = string.Format(MediaRoot, "ChildPdf/{0}");
		public static string MediaCustodyRoot = string.Format(MediaRoot, "CustodyDisputeFiles/{0}");

		// API Path
		public static string PathToken = Root + "/Token";
		/// <summary>
		/// PathToken above sits directly on Root, while this path and those that follow are under
		/// ApiRoot.
		/// </summary>
		public static string PathGetUser = ApiRoot + "/User/StaffInfo";
		public static string PathInstallWithNotificationHub = ApiNotifRoot + "/Notification/InstallWithNotificationHub/false";
		public static string PathUninstallWithNotificationHub = ApiNotifRoot + "/Notification/UninstallWithNotificationHub/false";
		public static string PathCheckWithNotificationHub = ApiNotifRoot + "/Notification/CheckWithNotificationHub";
		public static string PathUpdatePinCode = ApiRoot + "/Account/UpdatePinCode";
		public static string PathCheckVersioning = ApiRoot + "/Version/Check/?version={0}";
		public static string PathGetSiteSetting = ApiRoot + "/User/SiteSetting/{0}";

		/// <summary>
		/// The number of {n} placeholders in each pull path fixes how many arguments a caller must
		/// pass to string.Format; this one takes three.
		/// </summary>
		public static string PathPullAttendance = ApiRoot + "/Mobile/Attendances/{0}/{1}/{2}";

		/// <summary>
		/// Same route as PathPullNewChildProfile but with two placeholders instead of three, so the
		/// two are not interchangeable.
		/// </summary>
		public static string PathPullChildProfile = ApiRoot + "/Mobile/ChildProfiles/{0}/{1}";
		public static string PathPullContact = ApiRoot + "/Mobile/Contacts/{0}/{1}";
		public static string PathPullChildContact = ApiRoot + "/Mobile/ChildContacts/{0}/{1}";
		public static string PathPullDynamicField = ApiRoot + "/Mobile/DynamicFieldData/{0}/{1}";

		public static string PathPullParent = ApiRoot + "/Mobile/Parents/{0}/{1}";
		public static string PathPullParentNote = ApiRoot + "/Mobile/ParentNotes/{0}/{1}/{2}";

		public static string PathPullMedical = ApiRoot + "/Mobile/MedicalConditions/{0}/{1}";

		public static string PathPullChildDoc = ApiRoot + "/Mobile/ChildDocs/{0}/{1}";
		public static string PathPullChildContactDoc = ApiRoot + "/Mobile/ChildContactDocs/{0}/{1}";

		public static string PathPullServerCommand = ApiRoot + "/Mobile/ServerCommands/{0}/{1}";
		/// <summary>
		/// Takes a single argument, unlike most of the pull paths around it.
		/// </summary>
		public static string PathPullMissingSignature = ApiRoot + "/Mobile/MissingSignatures/{0}";

		public static string PathPullGrouping = ApiRoot + "/Mobile/OrgGroups/{0}/{1}";
		public static string PathPullChildGrouping = ApiRoot + "/Mobile/ChildOrgGroups/{0}/{1}";

		public static string PathPullFeederSchool = ApiRoot + "/Mobile/FeederSchools/{0}";

		public static string PathPullSiteNotes = ApiRoot + "/Mobile/SiteNotes/{0}/{1}";
		public static string PathPullStaffRoster = ApiRoot + "/Mobile/StaffRosters/{0}/{1}/{2}";
		public static string PathPullPendingBooking = ApiRoot + "/Mobile/PendingBooking/{0}";

		public static string PathPullNewChildProfile = ApiRoot + "/Mobile/ChildProfiles/{0}/{1}/{2}";
		public static string PathPullChildNote = ApiRoot + "/Mobile/ChildNotes/{0}/{1}";

		/// <summary>
		/// Has no placeholders and is used as it stands.
		/// </summary>
		public static string PathPullAttendanceNoteRequestList = ApiRoot + "/Mobile/AttendancesForNotes";

		public static string PathDebugData = ApiRoot + "/Mobile/UploadDebugData";

		public static string PathNewAuthorizedPickup = ApiRoot + "/Mobile/CreateAuthPickup";

		// Attendance Note upload
		public static string PathUploadAttendanceNote = ApiRoot + "/Mobile/UploadAttendancesForNote";

		// RollCall
		public static string PathUploadRollCallSignature = ApiRoot + "/Mobile/UploadSignature";
		public static string PathUploadStaffSignature = ApiRoot + "/Mobile/UploadStaffSignature";
		public static string PathUploadProfile = ApiRoot + "/Mobile/UploadProfilePhoto";
		public static string PathUploadSiteNote = ApiRoot + "/Mobile/UploadSiteNote";
		public static string PathUpdateRollCall = ApiRoot + "/Mobile/UploadRollCall";

		// StaffRoster
		public static string PathUpdateStaffClocking = ApiRoot + "/Mobile/UploadStaffClocking";

		// Web
		public static string PathWebSignIn = Root + "/Account/MobileSignIn?siteId={0}";

		// Heart Beat 
		public static string PathHeartBeat = ApiRoot + "/Mobile";

		// SMS
		public static string PathSendSms = ApiRoot + "/Mobile/SendSms";

		// Headcount
		public static string PathGetHeadCount = ApiRoot + "/Mobile/HeadCounts/{0}/{1}/{2}";
		public static string PathGetHeadCountLinesByGuid = ApiRoot + "/Mobile/HeadCountLinesByGuid/{0}";
		public static string PathCreateHeadCount = ApiRoot + "/Mobile/Headcount";
		public static string PathUpdateHeadCountLine = ApiRoot + "/Mobile/HeadCountLine";
		
		// Express Quick Booking
		public static string PathQuickBooking = ApiRoot + "/Mobile/QuickBooking";
		public static string PathQuickBookingHoliday = ApiRoot + "/Mobile/QuickBookingHoliday";
		public static string PathGetQuickBookingSessions = ApiRoot + "/Mobile/QuickBookingSessions/{0}";

		// Local server Media
		public static string FolderChildProfileImage = "ChildProfileImage";
		public static string FolderContactImage = "ContactProfileImage";
		public static string FolderChildDoc = "ChildDoc";
		public static string FolderChildContactDoc = "ChildContactDoc";
		public static string FolderSignatureImage = "SignatureImage";
		public static string FolderStaffSignatureImage = "StaffSignatureImage";
		public static string FolderStaffProfileImage = "StaffProfileImage";
		public static string ResProfileThumbnail = "profile_thumbnail.png";

		// Entity 
		public static string EntityContact = "Contact";

		//link
		public static string LinkPickup = "/Mobile/DriverPickup";
		/// <summary>
		/// These are relative paths with no host. LinkRosterStaff, LinkBookingExpress and
		/// LinkNewParentExpress already carry an isMobile=true query, so any further query value on
		/// them must start with &amp; rather than ?.
		/// </summary>
		public static string LinkHeadCount = "/Mobile/HeadCount";
		public static string LinkDailySummary = "/Mobile/DailyReport";
		public static string LinkAddNotes = "/Mobile/AddNotes";
		public static string LinkRosterStaff = "/Staff/RosterStaff?isMobile=true";
		public static string LinkMissingSignature = "/Mobile/MissingSignatureUser";
		public static string LinkStaffAttendance = "/Staff/StaffAttendance";
		public static string LinkBookingRegular = "/Mobile/ParentManagement";
		public static string LinkBookingExpress = "/Parent/ExpressBooking?isMobile=true";
		public static string LinkBookingManager = "/Mobile/BookingManager";
		public static string LinkOscarForms = "/Mobile/OscarMobile";
		public static string LinkOscarReview = "/Mobile/OscarReviewDate";
		public static string LinkNewParentExpress = "/Parent/QuickRegisterFromAdmin?isMobile=true";

		// Sms 
		public static string SmsNotiNotArriveType = "Missing Child Notification";
		/// <summary>
		/// SmsNotification.GetMessageType returns these labels for the three notification kinds.
		/// </summary>
		public static string SmsNotiPickupType = "Pickup Child Notification";
		public static string SmsNotiEmergency = "Emergency Notification";

		// Initial template for Missing Child Noti
		public static string SmsMsgChildNamePlaceHolder = "[Child Name]";
		/// <summary>
		/// Each placeholder is a literal bracketed token that also appears inline in the templates
		/// below, so renaming one means editing the templates too. The templates use only [SITE],
		/// [Contact Name], [Child Name] and [Sender Mobile].
		/// </summary>
		public static string SmsMsgContactNamePlaceHolder = "[Contact Name]";
		public static string SmsMsgContactMobilePlaceHolder = "[Contact Mobile]";
		public static string SmsMsgSenderNamePlaceHolder = "[Sender Name]";
		public static string SmsMsgSenderMobilePlaceHolder = "[Sender Mobile]";
		public static string SmsMsgHeadQuaterName = "[HQ]";
		public static string SmsMsgSiteNaem = "[SITE]";

		/// <summary>
		/// Each template is joined by concatenation at initialisation, with \n for line breaks and
		/// a blank line after [SITE].
		/// </summary>
		public static string SmsNotiNotArriveMessageTemplate = "[SITE] \n\n"
			+ " Hi [Contact Name], We were expecting [Child Name] to attend [SITE] today but they haven't arrived.\n"
			+ "Please urgently contact our site manager on [Sender Mobile] before we initiate a search.\n"
			+ "Thank you.";

		public static string SmsNotiNotPickupMessageTemplate = "[SITE] \n\n"
			+ " Hi [Contact Name], Your child [Child Name] has not been pickup from [SITE] yet. \n"
			+ " We about to finish the programme for the day. Can you reach out and let us know how far away you are? \n"
			+ "Please urgently contact our site manager on [Sender Mobile]. \n"
			+ "Thank you.";

		/// <summary>
		/// Unlike the other two templates, this one has no [Sender Mobile] token.
		/// </summary>
		public static string SmsNotiEmergencyTemplate = "[SITE] \n\n"
			+ " Hi [Contact Name], your child [Child Name] is at [SITE] and is safe, However, we have just had ________. We will update as soon as possible. \n\n"
			+ "Thank you.";

		public static string ImageNoDataSource = "ic_cloud.png";
		public static string ImageHasDataSource = "ic_cloud_uploaded.png";
		public static string ImageNoFilter = "ic_filter.png";
		public static string ImageHasFilter = "ic_filter_enabled.png";
		// Marketing Page
		public static string ImageHome = "ic_home.png";
		/// <summary>
		/// PermissionParentManagement has the same text as UserPermissionOption.BookingRegular.
		/// </summary>
		public static string PermissionChildManagement = "ChildManagement";
		public static string PermissionParentManagement = "ParentManagement";

		// Background Event Time Slot
		public static int TimeBgDownload = 1800; // 30minute
		public static int TimeBgUpload = 60; // 60second
		public static readonly string MinimumDateString = "2015-01-10";
		/// <summary>
		/// These are .NET custom formats, where MM is the month, mm the minutes and HH a 24-hour
		/// clock, so changing letter case changes the meaning.
		/// </summary>
		public static readonly string DateTimeFormat = "yyyy-MM-dd HH:mm";
		public static readonly string DateFormat = "yyyy-MM-dd";
		public static readonly string MobileCenterIOSKey = "<mobile-center-ios-key>";
		public static readonly string MobileCenterAndroidKey = "<mobile-center-android-key>";
		public static int TimeAllowance = 5; // 5second
		public static int AppLogDeletionDays = 7;
		public static int NewChildFlagDays = 7; // if today - firstAttendanceDate <= 7 day then it is new

		#region Developer's Options
		/// <summary>
		/// The codes are strings so their leading zeros are kept; as integers, "000" would become
		/// 0.
		/// </summary>
		public static string CodeServerTime = "000";
		public static string CodeUpgrade = "001";
		public static string CodeFetchDB = "002";
		public static string CodeForceDelete = "003";
		#endregion Developer's Options

		#region azure
		/// <summary>
		/// Azure Storage connection strings in semicolon-separated key=value form. The container
		/// names are identical in both environments, so only the account settings differ between
		/// dev and prod.
		/// </summary>
		public static string Dev_StorageEndpoint = "DefaultEndpointsProtocol=https;AccountName=<dev-storage-account>;AccountKey=<dev-storage-account-key>;EndpointSuffix=core.windows.net";
		public static string Dev_StaffSignatureContainer = "staff-signature-image";
		public static string Dev_ParentSignatureContainer = "parent-signature-image";
		public static string Prod_StorageEndpoint = "DefaultEndpointsProtocol=https;AccountName=<prod-storage-account>;AccountKey=<prod-storage-account-key>;EndpointSuffix=core.windows.net";
		public static string Prod_StaffSignatureContainer = "staff-signature-image";
		public static string Prod_ParentSignatureContainer = "parent-signature-image";
		#endregion azure

		#endregion General
		public static int FromAge = 0;
		public static int ToAge = 20;

		/// <summary>
		/// The server's data packages whose first download EntityBLL.IsInitial checks.
		/// </summary>
		public enum Entity
		{
			/// <summary>
			/// Values are implicit and numbered from 0 in declaration order, so inserting a name
			/// shifts every later number.
			/// </summary>
			fEntity, Global_Account, Global_Entity, Global_Site, Global_User, Site_Child, Site_Group,
			Site_Permission, Site_Provider, Site_User, Global_ChildGroup, Global_AccountGroup,
			Site_Classroom, Global_Role, LayoutFloor
		}

		/// <summary>
		/// Entity.DownloadStatus values; they are the EntityStatusType codes EntityDAL filters on.
		/// </summary>
		public enum DownloadStatus
		{
			/// <summary>
			/// Values come from EntityStatusType by cast, so they follow any renumbering of that
			/// enum.
			/// </summary>
			Start = (int)EntityStatusType.Downloading,
			Completed = (int)EntityStatusType.Done,
			Failed = (int)EntityStatusType.Error
		}
	}
	#endregion Constants
}
