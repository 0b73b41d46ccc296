/*
 * Maps a staff roster row keyed by '{SiteId}_{Id}'. It holds the roster window, clock-in and
 * clock-out times, methods and temperatures, the staff member's name and emergency contact, role,
 * and attendance flag. The key comes from the Id and SiteId setters, so a roster with the same Id
 * at two sites gets two different keys.
 */
using System;
using System.Xml.Serialization;
using SQLite;

namespace Provider
{
    public class StaffRoster
    {
        private string key;

        private int id;
        public int Id
        {
            get { return id; }
            set
            {
                // Key is rebuilt only when both parts are non-zero, so setting Id to 345 while
                // SiteId is still 0 leaves Key unchanged until SiteId arrives.
                id = value;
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

                // This mirrors the Id setter: assigning SiteId 12 after Id 345 gives Key '12_345',
                // and setting either value back to 0 leaves the old Key in place.
                siteId = value;
                if (value != 0 && Id != 0)
                {
                    Key = $"{value}_{Id}";
                }
            }
        }

        [PrimaryKey]
        public string Key
        {
            get
            {
                return key;
            }
            // The setter is public (as sqlite-net needs for a column), so a caller can assign a Key that
            // disagrees with SiteId and Id. A later Id or SiteId assignment overwrites it.
            set
            {
                key = value;
            }
        }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string ClockInMethod { get; set; }

        public string ClockOutMethod { get; set; }

        public DateTime? ClockIn { get; set; }

        public DateTime? ClockOut { get; set; }
        
        public int StaffId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmergencyFirstName { get; set; }

        public string EmergencyLastName { get; set; }

        public string EmergencyMobile { get; set; }

        public string EmergencyRelation { get; set; }

        public string EmergencyOtherRelation { get; set; }

        public int RoleId { get; set; }

        public string UpdatedOn { get; set; }

        public string UpdatedBy { get; set; }

        public bool IsActive { get; set; }

        public bool HasAttended { get; set; }
        public decimal? ClockInTemperature { get; set; }
        public decimal? ClockOutTemperature { get; set; }
    }
}
