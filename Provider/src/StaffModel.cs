using System;
using System.Collections.Generic;

namespace Provider
{
    /// <summary>
    /// A staff member of the site with an emergency contact and the day's roster entries.
    /// </summary>
    public class StaffModel
    {
        public int SiteId { get; set; }
        public int StaffId { get; set; }
        public int RoleId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmergencyFirstName { get; set; }
        public string EmergencyLastName { get; set; }
        public string EmergencyMobile { get; set; }
        public string EmergencyRelation { get; set; }
        public string EmergencyOtherRelation { get; set; }
        public IList<StaffRosterModel> Rosters { get; set; }
    }

    /// <summary>
    /// One roster entry (shift) of a staff member, with its clock in/out.
    /// </summary>
    public class StaffRosterModel
    {
        public int Id { get; set; }
        public int SiteId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string ClockInMethod { get; set; }
        public string ClockOutMethod { get; set; }
        public DateTime? ClockIn { get; set; }
        public DateTime? ClockOut { get; set; }
        public bool IsActive { get; set; }
        public bool HasAttended { get; set; }
        public DateTime UpdatedOn { get; set; }
        public string UpdatedBy { get; set; }
        public decimal? ClockInTemperature { get; set; }
        public decimal? ClockOutTemperature { get; set; }

        public ClockInOut.Status ClockingStatus => ClockInOut.GetStatus(this);
    }
}
