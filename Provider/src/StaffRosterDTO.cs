/*
 * Holds one staff roster shift as received, with clock-in and clock-out data and the staff
 * member's emergency contact, and turns it into local StaffRoster rows. GetStaffRosterDB copies
 * the fields, and GetUpdatedRosterDB calls it to make one row per matching local row, keeping each
 * local Key, or a single new row with a freshly made Key when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class StaffRosterDTO
    {
        public StaffRosterDTO() { }

        public int Id { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string ClockInMethod { get; set; }
        public string ClockOutMethod { get; set; }
        public DateTime? ClockIn { get; set; }
        public DateTime? ClockOut { get; set; }
        public bool HasAttended { get; set; }
        public bool IsActive { get; set; }
        public decimal? ClockInTemperature { get; set; }
        public decimal? ClockOutTemperature { get; set; }
        public int StaffId { get; set; }
        public int SiteId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmergencyFirstName { get; set; }
        public string EmergencyLastName { get; set; }
        public string EmergencyMobile { get; set; }
        public string EmergencyRelation { get; set; }
        public string EmergencyOtherRelation { get; set; }
        public int RoleId { get; set; }
        public DateTime UpdatedOn { get; set; }
        public string UpdatedBy { get; set; }

        /// <summary>
        /// Copies every field of this DTO, with UpdatedOn turned into a round-trip "O" string; Key
        /// is not set here, so it keeps whatever value a new StaffRoster starts with.
        /// </summary>
        public StaffRoster GetStaffRosterDB() {
            return new StaffRoster {
                StaffId = StaffId,
                SiteId = SiteId,
                FirstName = FirstName,
                LastName = LastName,
                EmergencyFirstName = EmergencyFirstName,
                EmergencyLastName = EmergencyLastName,
                EmergencyMobile = EmergencyMobile,
                EmergencyRelation = EmergencyRelation,
                EmergencyOtherRelation = EmergencyOtherRelation,
                RoleId = RoleId,
                Id = Id,
                StartDate = StartDate,
                EndDate = EndDate,
                ClockInMethod = ClockInMethod,
                ClockOutMethod = ClockOutMethod,
                ClockIn = ClockIn,
                ClockOut = ClockOut,
                UpdatedOn = UpdatedOn.ToString("O"),
                UpdatedBy = UpdatedBy,
                HasAttended = HasAttended,
                IsActive = IsActive,
                ClockInTemperature = ClockInTemperature,
                ClockOutTemperature = ClockOutTemperature
            };
        }

        public IList<StaffRoster> GetUpdatedRosterDB(IList<StaffRoster> localRosters) {
            // A row matches when Id and SiteId agree, active or not, so a deactivated shift updates
            // its local row.
            var roster = localRosters.Where(x => x.Id == Id && x.SiteId == SiteId).Select(x => {
                // Each match gets its own fresh copy of this DTO's values under the local row's
                // Key, so two matching local rows give two entries.
                var  r = GetStaffRosterDB();
                r.Key = x.Key;
                return r;
            }).ToList();

            // With no match a single new row is returned, whose Key joins the new row's own Key
            // and a new GUID with "_", keeping it distinct from other new rows.
            if (roster.Count() == 0) {
                var r = GetStaffRosterDB();
                r.Key = String.Join("_", r.Key, Guid.NewGuid().ToString());
                 roster.Add(r);
            }

            return roster.ToList();
        }
    }
}
