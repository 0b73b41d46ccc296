/*
 * Lists every queued media row for one site, querying the local SQLite database while holding
 * Database.locker.
 */
using System.Collections.Generic;

namespace Provider
{
   public class MediaQueueDAL:BaseDAL
    {
       public MediaQueueDAL():base(App.DB)
        {

        }

        /// <summary>
        /// Every queued media row for the site.
        /// </summary>
        public IList<MediaQueueData> GetImaegs(int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = App.DB.GetDatabase();
                var sql = "SELECT * FROM MediaQueueData WHERE SiteId=?";
                // The siteId argument fills the single placeholder, and a site without queued rows
                // yields an empty list.
                return dbQuery.Query<MediaQueueData>(sql, siteId);
            }
        }
    }
}
