/*
 * Holds one attendance record as flat properties and turns it into either the stored Attendance
 * entity or the in-memory AttendanceModel. Both converters take the site id from the caller, copy
 * values one-to-one with no checks or transforms, and return a new object on each call. No call
 * order is needed: either converter can run any number of times, and neither changes the DTO. The
 * only renamed field is the delivery allow flag; every property not called out as skipped reaches
 * both targets under its own name.
 */
using System;

namespace Provider
{
    /// <summary>
    /// Attendance record as received from the server. SiteId is not part of the payload and must be
    /// passed in when converting.
    /// </summary>
    public class AttendanceDTO
    {
        /// <summary>
        /// Becomes the Id of the local Attendance and AttendanceModel.
        /// </summary>
        public int AttendanceId { get; set; }
        /// <summary>
        /// A non-nullable DateTime left unset stays DateTime.MinValue and is copied as that value
        /// rather than as null.
        /// </summary>
        public DateTime Day { get; set; }
        public DateTime BookedStart { get; set; }
        public DateTime BookedEnd { get; set; }
        /// <summary>
        /// The actual start and end times, with their keyed-on and keyed-by pairs, are nullable and
        /// pass through unchanged, so a record with no sign-in yet keeps null instead of a default
        /// time.
        /// </summary>
        public DateTime? ActualStart { get; set; }
        public DateTime? ActualStartKeyedOn { get; set; }
        public string ActualStartKeyedBy { get; set; }
        public DateTime? ActualEnd { get; set; }
        public DateTime? ActualEndKeyedOn { get; set; }
        public string ActualEndKeyedBy { get; set; }
        /// <summary>
        /// ChildId is not nullable, so an unset value is copied as 0.
        /// </summary>
        public int ChildId { get; set; }
        /// <summary>
        /// The category type id is nullable while the category id is not; an unset category id
        /// reaches the local record as 0.
        /// </summary>
        public int? ProgramCategoryTypeId { get; set; }
        public int ProgramCategoryId { get; set; }
        public string ProgramCategoryCode { get; set; }
        public string ProgramCategoryName { get; set; }
        /// <summary>
        /// The sign-in and sign-out strategy ids are not copied by either conversion.
        /// </summary>
        public int? SignInStrategyId { get; set; }
        public int? SignOutStrategyId { get; set; }
        /// <summary>
        /// Unlike the strategy ids above, both sign-in and sign-out method ids are copied by both
        /// converters.
        /// </summary>
        public int? SignInMethodId { get; set; }
        public int? SignOutMethodId { get; set; }
        /// <summary>
        /// Nullable flags such as this one keep null through conversion; null is not turned into
        /// false.
        /// </summary>
        public bool? AllowOnsitePickup { get; set; }
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        /// <summary>
        /// SptId and SptName are copied under the same names, with no lookup or check against each
        /// other.
        /// </summary>
        public int SptId { get; set; }
        public string SptName { get; set; }
        /// <summary>
        /// SessionId is nullable while ProgramId is not, so a record without a session keeps a null
        /// SessionId and a possibly null SessionName.
        /// </summary>
        public int? SessionId { get; set; }
        public string SessionName { get; set; }
        /// <summary>
        /// OriginalSessionName is not copied; only SessionName reaches the local record.
        /// </summary>
        public string OriginalSessionName { get; set; }
        /// <summary>
        /// HasAttended is a plain bool but IsMarkedAbsent is nullable; both are copied
        /// independently, so nothing checks that they agree.
        /// </summary>
        public bool HasAttended { get; set; }
        public string AbsentReason { get; set; }
        public bool? IsMarkedAbsent { get; set; }
        public string Description { get; set; }
        public bool? HasPickedUp { get; set; }
        /// <summary>
        /// SignedBy and SignedInBy are distinct fields and each lands on its namesake; swapping
        /// them in a converter would not fail to compile.
        /// </summary>
        public string SignedBy { get; set; }
        public string SignedInBy { get; set; }
        public string SignInNote { get; set; }
        public string SignOutNote { get; set; }
        public bool? IsStaffSignIn { get; set; }
        public bool? IsStaffSignOut { get; set; }
        /// <summary>
        /// The temperature is copied as a nullable decimal with no rounding or range check.
        /// </summary>
        public decimal? SignInTemperature { get; set; }
        public int? DayIndex { get; set; }
        /// <summary>
        /// RollCallStatus, PickupStatus and DeliveryStatus are raw nullable ints; no mapping to
        /// named values happens here.
        /// </summary>
        public int? RollCallStatus { get; set; }
        public bool? AllowDriverPickup { get; set; }
        public int? PickupStatus { get; set; }
        /// <summary>
        /// The pickup signer and time fields come in by/on pairs, each copied to its matching
        /// target field.
        /// </summary>
        public string PickupSignInBy { get; set; }
        public DateTime? PickupSignInOn { get; set; }
        public string PickupSignOutBy { get; set; }
        public DateTime? PickupSignOutOn { get; set; }
        /// <summary>
        /// IsMarkedPickupAbsent and NoPickUpReason are copied independently; a reason can be
        /// present whatever the flag says.
        /// </summary>
        public bool? IsMarkedPickupAbsent { get; set; }
        public string NoPickUpReason { get; set; }
        /// <summary>
        /// Maps to AllowDriverDropOff on the local types.
        /// </summary>
        public bool? AllowDriverDelivery { get; set; }
        /// <summary>
        /// The delivery status and signer fields keep their names on the local types; only the
        /// allow flag is renamed.
        /// </summary>
        public int? DeliveryStatus { get; set; }
        public string DeliverySignInBy { get; set; }
        public DateTime? DeliverySignInOn { get; set; }
        public string DeliverySignOutBy { get; set; }
        public DateTime? DeliverySignOutOn { get; set; }
        /// <summary>
        /// The delivery absent flag and its reason are copied as they are, like the pickup pair.
        /// </summary>
        public bool? IsMarkedDeliverAbsent { get; set; }
        public string NoDeliveryReason { get; set; }
        /// <summary>
        /// IsActive is a plain bool, so an unset value is copied as false.
        /// </summary>
        public bool IsActive { get; set; }
        public string BookingStatus { get; set; }
        /// <summary>
        /// UpdatedOn is text and is copied with no parsing, while RollCallUpdatedOn is a nullable
        /// DateTime; a value that would not parse as a date is carried over unchanged.
        /// </summary>
        public string UpdatedOn { get; set; }
        public DateTime? RollCallUpdatedOn { get; set; }
        /// <summary>
        /// Delegates to GetAttendenceModel, so both names return the same result.
        /// </summary>
        public AttendanceModel GetAttendanceModel(int siteId)
        {
            // The site id is passed through as given, so both method names give identical results
            // for the same input.
            return GetAttendenceModel(siteId);
        }

        /// <summary>
        /// Builds the stored entity. The fields match GetAttendenceModel, so a field added to one
        /// converter must also be added to the other or it is lost on that path.
        /// </summary>
        public Attendance GetAttendance(int siteId)
        {
            // siteId is not validated; any value, including 0, is written to SiteId, and Id is
            // taken from AttendanceId.
            return new Attendance
            {
                Id = AttendanceId,
                SiteId = siteId,
                ChildId = ChildId,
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
                RollCallStatus = this.RollCallStatus,
                AllowDriverPickup = AllowDriverPickup,
                PickupStatus = PickupStatus,
                PickupSignInBy = PickupSignInBy,
                PickupSignInOn = PickupSignInOn,
                PickupSignOutBy = PickupSignOutBy,
                PickupSignOutOn = PickupSignOutOn,
                IsMarkedPickupAbsent = IsMarkedPickupAbsent,
                SignInTemperature = SignInTemperature,
                AllowDriverDropOff = AllowDriverDelivery,
                DeliveryStatus = DeliveryStatus,
                DeliverySignInBy = DeliverySignInBy,
                DeliverySignInOn = DeliverySignInOn,
                DeliverySignOutBy = DeliverySignOutBy,
                DeliverySignOutOn = DeliverySignOutOn,
                NoDeliveryReason = NoDeliveryReason,
                IsMarkedDeliverAbsent = IsMarkedDeliverAbsent,
                IsActive = IsActive,
                BookingStatus = BookingStatus,
                UpdatedOn = UpdatedOn,
                RollCallUpdatedOn = RollCallUpdatedOn
            };
        }

        /// <summary>
        /// Builds the in-memory model with the same field set as GetAttendance.
        /// </summary>
        public AttendanceModel GetAttendenceModel(int siteId)
        {
            // The initializer lists Day first and puts SignInTemperature before DayIndex, unlike
            // GetAttendance; the field sets still match, so compare the two converters by name,
            // not by line order.
            return new AttendanceModel
            {
                Day = Day,
                Id = AttendanceId,
                SiteId = siteId,
                ChildId = ChildId,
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
                SignInTemperature = SignInTemperature,
                DayIndex = DayIndex,
                RollCallStatus = this.RollCallStatus,
                AllowDriverPickup = AllowDriverPickup,
                PickupStatus = PickupStatus,
                PickupSignInBy = PickupSignInBy,
                PickupSignInOn = PickupSignInOn,
                PickupSignOutBy = PickupSignOutBy,
                PickupSignOutOn = PickupSignOutOn,
                IsMarkedPickupAbsent = IsMarkedPickupAbsent,
                AllowDriverDropOff = AllowDriverDelivery,
                DeliveryStatus = DeliveryStatus,
                DeliverySignInBy = DeliverySignInBy,
                DeliverySignInOn = DeliverySignInOn,
                DeliverySignOutBy = DeliverySignOutBy,
                DeliverySignOutOn = DeliverySignOutOn,
                NoDeliveryReason = NoDeliveryReason,
                IsMarkedDeliverAbsent = IsMarkedDeliverAbsent,
                IsActive = IsActive,
                BookingStatus = BookingStatus,
                UpdatedOn = UpdatedOn,
                RollCallUpdatedOn = RollCallUpdatedOn
            };
        }
    }
}
