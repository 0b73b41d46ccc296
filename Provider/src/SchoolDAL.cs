/*
 * Reads feeder school rows for one site from the shared connection, always under Database.locker.
 * One method finds the latest UpdatedOn among them, and the other returns the rows mapped to
 * FeederSchoolModel by column name.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class SchoolDAL : BaseDAL
    {
        public SchoolDAL() : base(App.DB)
        { }

        public DateTime GetMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                var schools = dbProvider.GetDatabase().Table<FeederSchool>().Where(x => x.SiteId == siteId).ToList();
                if (schools == null || (schools != null && schools.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                else
                {
                    // Each UpdatedOn string is parsed. A null UpdatedOn counts as the minimum date
                    // from Constants, and a site with no rows returns that same date above.
                    return schools.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
                }
            }
        }

        public IList<FeederSchoolModel> GetFeederSchool(int siteId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT * FROM FeederSchool WHERE SiteId = ? ";
                return db.Query<FeederSchoolModel>(sql, siteId);
            }
        }
    }
}
