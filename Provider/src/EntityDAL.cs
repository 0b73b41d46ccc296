/*
 * Reads a site's Entity status rows as EntityModel. It returns either all of them or only those
 * whose DownloadStatus equals a given EntityStatusType, and it filters the latter in memory after
 * the SQL query.
 */
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class EntityDAL: BaseDAL
    {
        public EntityDAL() : base(App.DB)
        {

        }

        public IList<EntityModel> GetStatus(int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                var sql = "SELECT u.Key, u.SiteId, u.EntityId, u.EntityType, u.LastUpdated, u.FlagInitialUpdated, u.DownloadStatus " +
                        "FROM Entity u WHERE u.SiteId = ?";

                return dbQuery.Query<EntityModel>(sql, siteId);
            }
        }

        public IList<EntityModel> GetStatus(int siteId, EntityStatusType type)
        {
            lock (Database.locker)
            {
                // The nested GetStatus call takes Database.locker again; C# locks are re-entrant
                // on the same thread, so this does not block.
                return GetStatus(siteId).Where(x => x.DownloadStatus == (int)type).ToList();
            }
        }
    }
}
