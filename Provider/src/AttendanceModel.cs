/*
 * Holds one child's attendance for one day and turns it into the Attendance database record
 * through GetAttendance, which copies the fields one by one into a new object. ChildModel reads
 * these rows from its AttendanceList to work out its absence flag and its roll call, pickup and
 * delivery statuses.
 */
using System;
namespace Provider
{
    /// <summary>
    /// Attendance row for one child on one day, covering booking, sign in and out, roll call, and
    /// driver pickup and delivery.
    /// </summary>
    public class AttendanceModel
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        /// <summary>
        /// Local record key; GetAttendance does not copy it.
        /// </summary>
        public string Key { get; set; }
        public DateTime Day { get; set; }
        public DateTime BookedStart { get; set; }
        public DateTime BookedEnd { get; set; }
        public DateTime? ActualStart { get; set; }
        public DateTime? ActualStartKeyedOn { get; set; }
        public string ActualStartKeyedBy { get; set; }
        public DateTime? ActualEnd { get; set; }
        public DateTime? ActualEndKeyedOn { get; set; }
        public string ActualEndKeyedBy { get; set; }
        public int ChildId { get; set; }
        /// <summary>
        /// GetAttendance does not copy this, so the record keeps only ChildId as its link to the
        /// child.
        /// </summary>
        public ChildModel Child { get; set; }
        public int? ProgramCategoryTypeId { get; set; }
        public int ProgramCategoryId { get; set; }
        public string ProgramCategoryCode { get; set; }
        public string ProgramCategoryName { get; set; }
        public int? SignInMethodId { get; set; }
        public int? SignOutMethodId { get; set; }
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        public int SptId { get; set; }
        public string SptName { get; set; }
        public int? SessionId { get; set; }
        public string SessionName { get; set; }
        public bool HasAttended { get; set; }
        public string AbsentReason { get; set; }
        /// <summary>
        /// ChildModel.IsMarkedAbsent counts a row as absent only when this is true, so null and
        /// false both read as not marked.
        /// </summary>
        public bool? IsMarkedAbsent { get; set; }
        public string Description { get; set; }
        public bool? HasPickedUp { get; set; }
        public bool? IsStaffSignIn { get; set; }
        public bool? IsStaffSignOut { get; set; }
        public int? DayIndex { get; set; }
        public bool? AllowOnsitePickup { get; set; }
        /// <summary>
        /// ChildModel reads this from the first row of its AttendanceList only, and a null here
        /// shows there as 0.
        /// </summary>
        public int? RollCallStatus { get; set; }
        public string SignedBy { get; set; }
        public string SignedInBy { get; set; }
        public string SignInNote { get; set; }
        public string SignOutNote { get; set; }
        public decimal? SignInTemperature { get; set; }
        public bool? AllowDriverPickup { get; set; }
        /// <summary>
        /// ChildModel.DriverPickupStatus reads this from the first row only and turns null into 0.
        /// </summary>
        public int? PickupStatus { get; set; }
        public string PickupSignInBy { get; set; }
        public DateTime? PickupSignInOn { get; set; }
        public string PickupSignOutBy { get; set; }
        public DateTime? PickupSignOutOn { get; set; }
        public bool? IsMarkedPickupAbsent { get; set; }
        public string NoPickUpReason { get; set; }
        public bool? AllowDriverDropOff { get; set; }
        /// <summary>
        /// ChildModel.DriverDeliveryStatus reads this from the first row only and turns null into
        /// 0.
        /// </summary>
        public int? DeliveryStatus { get; set; }
        public string DeliverySignInBy { get; set; }
        public DateTime? DeliverySignInOn { get; set; }
        public string DeliverySignOutBy { get; set; }
        public DateTime? DeliverySignOutOn { get; set; }
        public bool? IsMarkedDeliverAbsent { get; set; }
        public string NoDeliveryReason { get; set; }
        public bool IsActive { get; set; }
        public string BookingStatus { get; set; }
        /// <summary>
        /// Kept as a string, like the other models' UpdatedOn values.
        /// </summary>
        public string UpdatedOn { get; set; }
        /// <summary>
        /// Unlike UpdatedOn, this stays a nullable DateTime and is copied to the record unchanged.
        /// </summary>
        public DateTime? RollCallUpdatedOn { get; set; }

        /// <summary>
        /// Copies the fields to the database record; Key and Child are not copied.
        /// </summary>
        public Attendance GetAttendance() {
            // Each call builds a new Attendance, so later edits to that record do not change this
            // model. A property added to the model but not listed here does not reach the record.
            return new Attendance() {
                Id = Id,
                SiteId = SiteId,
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
                SignInMethodId = SignInMethodId,
                SignOutMethodId = SignOutMethodId,
                AllowOnsitePickup = AllowOnsitePickup,
                ProgramId = ProgramId,
                ProgramName = ProgramName,
                ProgramCategoryName = ProgramCategoryName,
                SptId = SptId,
                SptName = SptName,
                SessionId = SessionId,
                SessionName = SessionName,
                HasAttended = HasAttended,
                AbsentReason = AbsentReason,
                IsMarkedAbsent = IsMarkedAbsent,
                Description = Description,
                HasPickedUp = HasPickedUp,
                SignedInBy = SignedInBy,
                SignedBy = SignedBy,
                SignInNote = SignInNote,
                SignOutNote = SignOutNote,
                IsStaffSignIn = IsStaffSignIn,
                IsStaffSignOut = IsStaffSignOut,
                AllowDriverPickup = AllowDriverPickup,
                PickupStatus = PickupStatus,
                PickupSignInBy = PickupSignInBy,
                PickupSignInOn = PickupSignInOn,
                PickupSignOutBy = PickupSignOutBy,
                PickupSignOutOn = PickupSignOutOn,
                NoPickUpReason = NoPickUpReason,
                IsMarkedPickupAbsent = IsMarkedPickupAbsent,
                AllowDriverDropOff = AllowDriverDropOff,
                DeliveryStatus = DeliveryStatus,
                DeliverySignInBy = DeliverySignInBy,
                DeliverySignInOn = DeliverySignInOn,
                DeliverySignOutBy = DeliverySignOutBy,
                DeliverySignOutOn = DeliverySignOutOn,
                NoDeliveryReason = NoDeliveryReason,
                IsMarkedDeliverAbsent = IsMarkedDeliverAbsent,
                SignInTemperature = SignInTemperature,
                DayIndex = DayIndex,
                RollCallStatus = this.RollCallStatus,
                IsActive = IsActive,
                BookingStatus = BookingStatus,
                UpdatedOn = UpdatedOn,
                RollCallUpdatedOn = RollCallUpdatedOn
            };
        }
    }
}
