/*
 * Checks, lists and deletes the EntityQueue rows of a site, optionally narrowed to one
 * EntityIDEnum value. Listing returns rows oldest first by CreatedOn, and every call runs under
 * the shared Database.locker.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class EntityQueueDAL : BaseDAL
    {
        public EntityQueueDAL() : base(App.DB)
        {

        }

        public bool IsAny(int siteId, EntityIDEnum entityId)
        {
            lock (Database.locker)
            {
                // Every EntityQueue row is read into a list, and the entity and site tests are
                // then applied in memory by LINQ.
                var data = dbProvider.GetDatabase().Table<EntityQueue>().ToList();
                return data.Where(x => x.EntityId == (int)entityId && x.SiteId == siteId).Any();
            }
        }

        public bool IsAny(int siteId)
        {
            lock (Database.locker)
            {
                // As above, all queued rows are loaded and only the site test is applied in
                // memory.
                var data = dbProvider.GetDatabase().Table<EntityQueue>().ToList();
                return data.Where(x => x.SiteId == siteId).Any();
            }
        }

        public IList<EntityQueue> Get(int siteId, EntityIDEnum? entityId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                var sql = "SELECT data.Id, data.SiteId, data.EntityId, data.EntityType, data.Data, data.DataSize, data.MaxUpdatedOn, data.CreatedOn " +
                        "FROM EntityQueue data " +
                        "WHERE SiteId = ? AND (? IS NULL OR data.EntityId = ?) " +
                        "ORDER BY data.CreatedOn ASC";

                if(!entityId.HasValue)
                {
                    // Null fills both entity placeholders, so every queued row for the site comes
                    // back.
                    return dbQuery.Query<EntityQueue>(sql, siteId, null, null);
                }
               return dbQuery.Query<EntityQueue>(sql, siteId, (int)entityId.Value, (int)entityId.Value);
            }
        }

        public void Delete(EntityIDEnum entityId, int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                var sql = "DELETE FROM EntityQueue WHERE EntityId = ? AND SiteId = ?";
                // The DELETE runs through ExecuteScalar and its result is not kept, so callers
                // learn nothing about how many rows were removed.
                dbQuery.ExecuteScalar<EntityQueue>(sql, (int)entityId, siteId);
            }
        }
    }
}
