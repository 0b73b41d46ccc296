/*
 * Holds one child's booking and attendance record as a local SQLite row. It covers booked times,
 * actual sign-in and sign-out with who keyed them, program and session details, pickup and
 * delivery progress, and roll-call state. Its primary key is a string built from SiteId and Id by
 * their two setters, so rows from different sites cannot collide even when their server ids match.
 * Either setter can run first, and whichever runs second writes the key.
 */
using SQLite;
using System;

namespace Provider
{
    public class Attendance
    {
        private string key;
        /// <summary>
        /// Attendance Id in online database
        /// </summary>
        private int id;
        /// <summary>
        /// Key is null until both SiteId and Id are nonzero.
        /// </summary>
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
                // Reads the SiteId property, so while the site is still zero nothing is written
                // here and the SiteId setter builds the key later. For example, SiteId 3 then Id
                // 57 gives "3_57", and Id 57 then SiteId 3 gives the same.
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
                // Formats site first, like the Id setter, so both paths produce an identical key.
                // Setting a value back to zero skips this branch and leaves any earlier key
                // unchanged.
                if (value != 0 && Id != 0)
                {
                    Key = $"{value}_{Id}";
                }
            }
        }

        /// <summary>
        /// Indexed so that all attendance rows for one child can be found without scanning the
        /// table.
        /// </summary>
        [Indexed]
        public int ChildId { get; set; }
        public DateTime Day { get; set; }
        public DateTime BookedStart { get; set; }
        public DateTime BookedEnd { get; set; }

        /// <summary>
        /// Each actual time is nullable and paired with a nullable KeyedOn time and a KeyedBy
        /// string, so a sign-in or sign-out not yet entered is stored as null rather than as a
        /// default date.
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
        public int ProgramId { get; set; }
        public string ProgramName { get; set; }
        public int SptId { get; set; } // Service Provider Type, (eg, 1: ECE, 2: OSM, ..)
        public string SptName { get; set; }
        public int? SessionId { get; set; }
        public string SessionName { get; set; }
        public bool HasAttended { get; set; }
        public string AbsentReason { get; set; }
        public bool? IsMarkedAbsent { get; set; }
        public string Description { get; set; }
        public bool? HasPickedUp { get; set; } // DEPRICATED
        public bool? AllowOnsitePickup { get; set; }
        public string SignedInBy { get; set; }
        public string SignedBy { get; set; }
        public string SignInNote { get; set; }
        public string SignOutNote { get; set; }

        // ECE
        public int? RollCallStatus { get; set; } // 1: PRESENT, 2: ABSENT, 3: LATE
        public decimal? SignInTemperature { get; set; }
        public bool? AllowDriverPickup { get; set; }
        public string NoPickUpReason { get; set; }

        /// <summary>
        /// Pickup and delivery each carry their own status, sign-in and sign-out stamps and absence
        /// flag, kept apart from the main attendance sign-in fields.
        /// </summary>
        public int? PickupStatus { get; set; } // 1: PRESENT, 2: ABSENT, 3: LATE
        public string PickupSignInBy { get; set; }
        public DateTime? PickupSignInOn { get; set; }
        public string PickupSignOutBy { get; set; }
        public DateTime? PickupSignOutOn { get; set; }
        public bool? IsMarkedPickupAbsent { get; set; }

        public bool? AllowDriverDropOff { get; set; }
        public int? DeliveryStatus { get; set; } // 1: PRESENT, 2: ABSENT, 3: LATE
        public string DeliverySignInBy { get; set; }
        public DateTime? DeliverySignInOn { get; set; }
        public string DeliverySignOutBy { get; set; }
        public DateTime? DeliverySignOutOn { get; set; }
        public bool? IsMarkedDeliverAbsent { get; set; }
        public string NoDeliveryReason { get; set; }

        public bool? IsStaffSignIn { get; set; }
        public bool? IsStaffSignOut { get; set; }

        public int? DayIndex { get; set; }

        // Base Class for record status
        public bool IsActive { get; set; }
        public string BookingStatus { get; set; }
        public string UpdatedOn { get; set; }
        /// <summary>
        /// Starts explicitly as null, so a new record has no roll-call update time until one is
        /// assigned.
        /// </summary>
        public DateTime? RollCallUpdatedOn { get; set; } = null;
    }
}
