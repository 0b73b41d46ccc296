/*
 * Deletes and reads rows of the AppLog table, holding Database.locker around each statement so
 * calls from different threads do not run at the same time. The oldest rows by Id can be read in
 * batches of 100, and then every row up to a given Id can be removed.
 */
using System.Collections.Generic;

namespace Provider
{
    public class AppLogDAL : BaseDAL
    {
        public AppLogDAL() : base(App.DB) { }

        public void Delete(int days)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var sql = @"DELETE FROM AppLog WHERE CreatedOn <= date('now', ?)";
                // The day count is negated to build a SQLite date modifier: days = 7 gives "-7
                // days", so rows created on or before the date seven days back are deleted.
                var modifier = string.Format("{0} days", days * -1);
                connection.Execute(sql, modifier);
            }
        }

        public IList<AppLog> Get100AppLogs()
        {
            var connection = dbProvider.GetDatabase();

            lock (Database.locker)
            {
                // Ordering by Id with LIMIT 100 returns the rows with the 100 lowest ids, or an
                // empty list when the table is empty.
                var sql = @"SELECT r.Id,r.SiteId, r.UserId, r.UserName, r.SiteName, r.AppVersion, r.DevicePlatform, r.DeviceVersion, r.DeviceVersionNumber, r.Level, r.Message, r.StackTrace, r.Module, r.CreatedOn FROM AppLog r ORDER BY r.Id LIMIT 100";
                return connection.Query<AppLog>(sql);
            }
        }

        public void DeleteAppLogs(int maxId)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                // Removes every row whose Id is at or below maxId, whether or not it was returned
                // by an earlier read.
                var deleteSQL = "DELETE FROM AppLog WHERE Id <= ? ";
                connection.Execute(deleteSQL, maxId);
            }
        }

    }
}
