/*
 * Holds an attendance record together with the child's first and last name. It uses the same
 * booking, sign-in, sign-out, program and roll-call fields as Attendance, but lacks Attendance's
 * pickup and delivery status and stamp fields. Its primary key is "SiteId_Id", built by the Id and
 * SiteId setters only once both are nonzero, so rows from different sites never share a key.
 */
using SQLite;
using System;

namespace Provider
{
    public class MissingSignatureAttendance
    {
        private string key;
        /// <summary>
        /// MissingSignatureAttendance Id in online database
        /// </summary>
        private int id;
        [PrimaryKey]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                // If Id arrives first, SiteId is still zero and this is skipped; the SiteId setter
                // then builds the key. For Id 71 and SiteId 8 the result is "8_71" either way.
                if (value != 0 && SiteId != 0)
                {
                    Key = $"{SiteId}_{value}";
                }
            }
        }
        private int siteId;
        public int SiteId
        {
            get { return siteId; }
            set
            {
                siteId = value;
                // Setting SiteId to zero later skips this branch, so the previously built key
                // stays.
                if (value != 0 && Id != 0)
                {
                    Key = $"{value}_{Id}";
                }
            }
        }

        /// <summary>
        /// Indexed for per-child lookups.
        /// </summary>
        [Indexed]
        public int ChildId { get; set; }
        /// <summary>
        /// Copies of the child's name kept on the row itself, which Attendance does not have.
        /// </summary>
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime Day { get; set; }
        public DateTime BookedStart { get; set; }
        public DateTime BookedEnd { get; set; }

        /// <summary>
        /// Nullable actual times let a record with no sign-in or sign-out yet be stored.
        /// </summary>
        public DateTime? ActualStart { get; set; }
        public DateTime? ActualStartKeyedOn { get; set; }
        public string ActualStartKeyedBy { get; set; }
        public DateTime? ActualEnd { get; set; }
        public DateTime? ActualEndKeyedOn { get; set; }
        public string ActualEndKeyedBy { get; set; }

        public int? ProgramCategoryTypeId { get; set; } // 0: Program, 1: Programme Booster Term, 2: Session Time
        public int ProgramCategoryId { get; set; }
        public string ProgramCategoryCode { get; set; }
        public string ProgramCategoryName { get; set; }
        public int? SignInMethodId { get; set; }
        public int? SignOutMethodId { get; set; }
        public bool? AllowDriverPickup { get; set; }
        public bool? AllowOnsitePickup { get; set; }
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        public int SptId { get; set; } // Service Provider Type, (eg, 1: ECE, 2: OSM, ..)
        public string SptName { get; set; }
        public int? SessionId { get; set; }
        public string SessionName { get; set; }
        public bool HasAttended { get; set; }
        public string AbsentReason { get; set; }
        public bool? IsMarkedAbsent { get; set; }
        public string NoPickUpReason { get; set; }
        public string Description { get; set; }
        public bool? HasPickedUp { get; set; }

        public string SignedInBy { get; set; }
        public string SignedBy { get; set; }
        public string SignInNote { get; set; }
        public string SignOutNote { get; set; }


        public bool? IsStaffSignIn { get; set; }
        public bool? IsStaffSignOut { get; set; }

        public int? DayIndex { get; set; }
        // ECE
        public int? RollCallStatus { get; set; } // 1: PRESENT, 2: ABSENT, 3: LATE

        // Base Class for record status
        public bool IsActive { get; set; }
        public string BookingStatus { get; set; }
        public string UpdatedOn { get; set; }

    }
}
