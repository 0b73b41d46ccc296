/*
 * Loads staff roster rows for a site and reshapes them into per-staff models. Every database
 * access holds Database.locker, and GetRosters also runs the in-memory conversion inside that
 * lock. The read path filters by site and active flag in SQL, then by date in memory, then passes
 * the rows to ConvertToStaffModel, which groups them by staff identity and by shift. The other
 * methods return the raw rows, the latest UpdatedOn for the site, or delete all of a site's rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class StaffDAL : BaseDAL
    {
        public StaffDAL(Database dbProvider) : base(dbProvider)
        { }

        public DateTime GetStaffProfileMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                var rosters = dbProvider.GetDatabase().Table<StaffRoster>().Where(x => x.SiteId == siteId).ToList();
                if (rosters == null || (rosters != null && rosters.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                else
                {
                    // Each UpdatedOn string is parsed; null strings, and a site with no rows
                    // above, both yield the minimum date from Constants.
                    return rosters.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
                }
            }
        }

        /// <summary>
        /// Groups flat roster rows into one StaffModel per staff member, keyed on site, staff, role
        /// and both names. If any name or role differs between rows, the same staff member splits
        /// into separate models. Emergency contact fields come from the first row of each group.
        /// Inner grouping on every shift column, including Id, turns each distinct row into one
        /// StaffRosterModel. A null UpdatedOn counts as the minimum date.
        /// </summary>
        public IList<StaffModel> ConvertToStaffModel(IEnumerable<StaffRoster> rosters)
        {
            // GroupBy keeps groups in order of first appearance, so staff come out in the order of
            // their first row, and the query is deferred until the ToList below. Each emergency
            // field re-projects the group and takes its first element, so all five come from the
            // same row. Each roster's SiteId is taken from the outer staff key. Example: rows for
            // staff 9, role 2, with shift Ids 100 and 101 give one StaffModel with two rosters; if
            // the second row had role 3, they give two StaffModels with one roster each.
            var query = rosters
                .GroupBy(x =>
                new
                {
                    x.SiteId,
                    x.StaffId,
                    x.RoleId,
                    x.FirstName,
                    x.LastName,
                })
                .Select(x => new StaffModel
                {
                    SiteId = x.Key.SiteId,
                    StaffId = x.Key.StaffId,
                    RoleId = x.Key.RoleId,
                    FirstName = x.Key.FirstName,
                    LastName = x.Key.LastName,

                    EmergencyFirstName = x.Select(contact => new
                    {
                        contact.EmergencyFirstName,
                        contact.EmergencyLastName,
                        contact.EmergencyRelation,
                        contact.EmergencyMobile,
                        contact.EmergencyOtherRelation
                    }).FirstOrDefault()?.EmergencyFirstName,
                    EmergencyLastName = x.Select(contact => new
                    {
                        contact.EmergencyFirstName,
                        contact.EmergencyLastName,
                        contact.EmergencyRelation,
                        contact.EmergencyMobile,
                        contact.EmergencyOtherRelation
                    }).FirstOrDefault()?.EmergencyLastName,
                    EmergencyMobile = x.Select(contact => new
                    {
                        contact.EmergencyFirstName,
                        contact.EmergencyLastName,
                        contact.EmergencyRelation,
                        contact.EmergencyMobile,
                        contact.EmergencyOtherRelation
                    }).FirstOrDefault()?.EmergencyMobile,
                    EmergencyRelation = x.Select(contact => new
                    {
                        contact.EmergencyFirstName,
                        contact.EmergencyLastName,
                        contact.EmergencyRelation,
                        contact.EmergencyMobile,
                        contact.EmergencyOtherRelation
                    }).FirstOrDefault()?.EmergencyRelation,
                    EmergencyOtherRelation = x.Select(contact => new
                    {
                        contact.EmergencyFirstName,
                        contact.EmergencyLastName,
                        contact.EmergencyRelation,
                        contact.EmergencyMobile,
                        contact.EmergencyOtherRelation
                    }).FirstOrDefault()?.EmergencyOtherRelation,

                    Rosters = x.GroupBy(roster => new
                    {
                        roster.Id,
                        roster.SiteId,
                        roster.StartDate,
                        roster.EndDate,
                        roster.ClockInMethod,
                        roster.ClockOutMethod,
                        roster.ClockIn,
                        roster.ClockOut,
                        roster.IsActive,
                        roster.HasAttended,
                        roster.UpdatedOn,
                        roster.UpdatedBy,
                        roster.ClockInTemperature,
                        roster.ClockOutTemperature
                    })
                    .Select(roster => new StaffRosterModel
                    {
                        Id = roster.Key.Id,
                        SiteId = x.Key.SiteId,
                        StartDate = roster.Key.StartDate,
                        EndDate = roster.Key.EndDate,

                        ClockInMethod = roster.Key.ClockInMethod,
                        ClockOutMethod = roster.Key.ClockOutMethod,
                        ClockIn = roster.Key.ClockIn,
                        ClockOut = roster.Key.ClockOut,
                        IsActive = roster.Key.IsActive,
                        HasAttended = roster.Key.HasAttended,
                        UpdatedOn = roster.Key.UpdatedOn != null ? DateTime.Parse(roster.Key.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString),
                        UpdatedBy = roster.Key.UpdatedBy,
                        ClockInTemperature = roster.Key.ClockInTemperature,
                        ClockOutTemperature = roster.Key.ClockOutTemperature,
                    }).ToList(),
                });

            // ToList runs the grouping now, so the source is enumerated during this call, and
            // later changes to it do not alter the returned list.
            return query.ToList();
        }

        public IList<StaffModel> GetRosters(DateTime day, int siteId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT * FROM StaffRoster WHERE SiteId = ? AND IsActive = 1 ORDER BY StartDate, FirstName, LastName";

                // SQLite returns the site's active rows in StartDate and name order. The date
                // check then runs in memory and keeps only shifts whose start and end both fall on
                // the calendar date of day. Example: a shift from 22:00 on that day to 06:00 the
                // next is dropped.
                var rosters = db.Query<StaffRoster>(sql, siteId)
                    .Where(x => x.StartDate.Date.Equals(day.Date) && x.EndDate.Date.Equals(day.Date))
                    .ToList();

                // Called while the lock is still held; the conversion itself does not touch the
                // database.
                return ConvertToStaffModel(rosters);
            }
        }

        public IList<StaffRoster> GetRostersDB(int siteId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT * FROM StaffRoster WHERE SiteId = ?";

                // Returns all rows for the site, inactive ones included, in no set order.
                return db.Query<StaffRoster>(sql, siteId).ToList();
            }
        }

        public bool DeleteRosters(int siteId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "DELETE FROM StaffRoster WHERE SiteId = ?";

                // True when at least one row was deleted, so a site that is already empty returns
                // false.
                return db.Execute(sql, siteId) > 0;
            }
        }
    }
}
