/*
 * Carries one attendance record and converts it into a MissingSignatureAttendance entity. The
 * record holds booked and actual times, who keyed them, the child, the program hierarchy, and the
 * sign-in and sign-out details. The conversion stamps in a site id, from App.CurrentSite or from
 * the caller, and renames AttendanceId to the entity's Id. Several DTO fields have no place in the
 * entity and are dropped during conversion.
 */
using System;

namespace Provider
{
	public class MissingSignatureAttendanceDTO
	{	
		/// <summary>
		/// Copied into the entity's Id rather than into a field of the same name.
		/// </summary>
		public int AttendanceId { get; set; }

		public DateTime Day { get; set; }

		public DateTime BookedStart { get; set; }

		public DateTime BookedEnd { get; set; }

		/// <summary>
		/// Nullable actual times and keyed-on stamps pass through unchanged, so an unset value
		/// stays null in the entity.
		/// </summary>
		public DateTime? ActualStart { get; set; }

		public DateTime? ActualStartKeyedOn { get; set; }

		public string ActualStartKeyedBy { get; set; }

		public DateTime? ActualEnd { get; set; }

		public DateTime? ActualEndKeyedOn { get; set; }

		public string ActualEndKeyedBy { get; set; }

		public int ChildId { get; set; }

		public int ParentId { get; set; }

		public string FirstName { get; set; }

		public string LastName { get; set; }

		public DateTime? DOB { get; set; }

		public int? ProgramCategoryTypeId { get; set; }

		public int ProgramCategoryId { get; set; }

		public string ProgramCategoryCode { get; set; }

		public string ProgramCategoryName { get; set; }

		public int? SignInStrategyId { get; set; }

		public int? SignOutStrategyId { get; set; }

		public int? SignInMethodId { get; set; }

		public int? SignOutMethodId { get; set; }

		public bool? AllowDriverPickup { get; set; }

		public bool? AllowOnsitePickup { get; set; }

		public int ProgramId { get; set; }

		public string ProgramName { get; set; }

		public int SptId { get; set; }

		public string SptName { get; set; }

		public int? SessionId { get; set; }

		public string SessionName { get; set; }

		public string OriginalSessionName { get; set; }

		/// <summary>
		/// HasAttended is non-nullable, unlike HasPickedUp and IsMarkedAbsent, so it converts as
		/// false when unset.
		/// </summary>
		public bool HasAttended { get; set; }

		public string AbsentReason { get; set; }

		public bool? IsMarkedAbsent { get; set; }

		public string NoPickUpReason { get; set; }

		public string Description { get; set; }

		public bool? HasPickedUp { get; set; }

		public string SignedBy { get; set; }

		public string SignedInBy { get; set; }

		public string SignInNote { get; set; }

		public string SignOutNote { get; set; }

		public bool? IsStaffSignIn { get; set; }

		public bool? IsStaffSignOut { get; set; }

		public int? DayIndex { get; set; }

		public int? RollCallStatus { get; set; }

		public bool IsActive { get; set; }

		/// <summary>
		/// BookingStatus and UpdatedOn are plain strings passed through without parsing.
		/// </summary>
		public string BookingStatus { get; set; }

		public string UpdatedOn { get; set; }

		/// <summary>
		/// Uses App.CurrentSite for the site id, so that must be set before calling; pass siteId to
		/// the overload to pick another site.
		/// </summary>
		public MissingSignatureAttendance GetMissingSignatureAttendance()
		{
			return GetMissingSignatureAttendance(App.CurrentSite.Id);
		}

		/// <summary>
		/// ParentId, DOB, SignInStrategyId, SignOutStrategyId and OriginalSessionName are not
		/// copied and keep the entity's defaults. Every other property except AttendanceId maps to
		/// the entity field of the same name.
		/// </summary>
		public MissingSignatureAttendance GetMissingSignatureAttendance(int siteId)
		{
			return new MissingSignatureAttendance
			{
				Id = AttendanceId,
				SiteId = siteId,
				ChildId = ChildId,
				FirstName = FirstName,
				LastName = LastName,
				Day = Day,
				BookedStart = BookedStart,
				BookedEnd = BookedEnd,
				ActualStart = ActualStart,
				ActualStartKeyedOn = ActualStartKeyedOn,
				ActualStartKeyedBy = ActualStartKeyedBy,
				ActualEnd = ActualEnd,
				ActualEndKeyedOn = ActualEndKeyedOn,
				ActualEndKeyedBy = ActualEndKeyedBy,
				ProgramCategoryTypeId = ProgramCategoryTypeId,
				ProgramCategoryId = ProgramCategoryId,
				ProgramCategoryCode = ProgramCategoryCode,
				ProgramCategoryName = ProgramCategoryName,
				SignInMethodId = SignInMethodId,
				SignOutMethodId = SignOutMethodId,
				AllowDriverPickup = AllowDriverPickup,
				AllowOnsitePickup = AllowOnsitePickup,
				ProgramId = ProgramId,
				ProgramName = ProgramName,
				SptId = SptId,
				SptName = SptName,
				SessionId = SessionId,
				SessionName = SessionName,
				HasAttended = HasAttended,
				AbsentReason = AbsentReason,
				IsMarkedAbsent = IsMarkedAbsent,
				NoPickUpReason = NoPickUpReason,
				Description = Description,
				HasPickedUp = HasPickedUp,
				SignedInBy = SignedInBy,
				SignedBy = SignedBy,
				SignInNote = SignInNote,
				SignOutNote = SignOutNote,
				IsStaffSignIn = IsStaffSignIn,
				IsStaffSignOut = IsStaffSignOut,
				DayIndex = DayIndex,
				RollCallStatus = RollCallStatus,
				IsActive = IsActive,
				BookingStatus = BookingStatus,
				UpdatedOn = UpdatedOn
			};
		}
	}
}
