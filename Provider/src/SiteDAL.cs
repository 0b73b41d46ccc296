/*
 * Runs site-level queries on the shared connection, each under Database.locker: the latest
 * site-note update time, access-site lookups and per-user deletes, site settings, and active
 * notes. Unlike the DALs here that use App.DB, it takes the Database to use from its caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class SiteDAL : BaseDAL
    {
        public SiteDAL(Database dbProvider) : base(dbProvider)
        { }

        public DateTime GetSiteNoteMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                var items = dbProvider.GetDatabase().Table<SiteNote>().Where(x => x.SiteId == siteId).ToList();
                if (items == null || (items != null && items.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                else
                {
                    // A null UpdatedOn maps to the minimum date from Constants, so the result is
                    // that date when the site has no notes or no note has a timestamp.
                    return items.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
                }
            }
        }

        /// <summary>
        /// Delete all AccessSite for a specifc user
        /// </summary>
        public int DeleteAccessSiteByUser(int userId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "DELETE FROM AccessSite WHERE UserId = ?";
                // Returns how many AccessSite rows were deleted for the user; the result is 0 when
                // none existed.
                return db.Execute(sql, userId);
            }
        }

        public AccessSite Get(int siteId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT Id, Name, UserId, Key FROM AccessSite WHERE Id = ?";
                // Matches on Id only. If several rows share that Id, FirstOrDefault takes
                // whichever row SQLite returns first, since no ORDER BY is given; it returns null
                // when none matches.
                return db.Query<AccessSite>(sql, siteId).FirstOrDefault();
            }
        }

        public AccessSite Get(int siteId, int userId)
        {
            // An information log entry is written on every lookup, before the lock is taken.
            AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "SiteDAL", "Get AccessSite from DB", siteId + "-" + userId);

            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT Id, Name, UserId, Key FROM AccessSite WHERE Id = ? AND UserId = ?;";
                return db.Query<AccessSite>(sql, siteId, userId).FirstOrDefault();
            }
        }

        public IList<AccessSite> GetByUser(int userId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT Id, Name, UserId, Key FROM AccessSite WHERE UserId = ?;";
                return db.Query<AccessSite>(sql, userId);
            }
        }

        public SiteSetting GetSetting(int siteId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                // Only the listed columns are read, so any other SiteSetting property stays at its
                // default in the returned object. The result is null when the site has no setting
                // row.
                string sql = "SELECT s.SiteId, s.MasterPin, s.ContactName, s.ContactNumber, s.IsSMSEnabled, s.CompanyName, s.TimeZone, " +
                    "s.ExtraMinRate, s.BeforeThreshold, s.AfterThreshold, s.TemperatureOption, s.HeadOfficeId, s.HeadOfficeName, s.IsSubsidyEnabled, s.CurrencySymbol," +
                    "s.CurrentDateTime FROM SiteSetting s WHERE s.SiteId = ?";

                return db.Query<SiteSetting>(sql, siteId).FirstOrDefault();
            }
        }

        public IList<SiteNoteModel> GetActiveSiteNote(int siteId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT * FROM SiteNote WHERE SiteId = ? AND IsActive = 1";
                return db.Query<SiteNoteModel>(sql, siteId).ToList();
            }
        }
    }
}
