/*
 * Reads head counts from SQLite with every filter optional, where a null argument switches that
 * filter off. Get also works out AccountedCount by counting the head count's lines, while GetDTO
 * returns only the header fields and has no site filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class HeadCountDAL: BaseDAL
    {
        public HeadCountDAL(Database dbProvider) : base(dbProvider)
        {

        }
               
        public IList<HeadCountModel> Get(int? siteId, int? id, string guid, bool? isDirty)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // The LEFT JOIN has IsAccounted in its ON clause, so only accounted lines are
                // counted and a head count with none still appears, with AccountedCount 0. GROUP
                // BY h.Guid folds the joined lines together, so three accounted lines give one row
                // with AccountedCount 3.
                var sql = "SELECT h.Guid,h.Id, h.SiteId, h.Name, h.Description, h.TotalCount, Count(hcl.Guid) AS AccountedCount, " +
                    "h.HeadCountOn, h.HeadCountBy, h.ProgramName, h.GroupName, h.SessionName, " +
                    "h.TypeId, h.IsDirty " +
                    "FROM HeadCount h " +
                    "LEFT JOIN HeadCountLine hcl ON (hcl.HeadCountGuid = h.Guid AND hcl.IsAccounted)" +
                    "WHERE (? IS NULL OR h.SiteId = ?) AND (? IS NULL OR h.Id = ?) " +                    
                    "AND (? IS NULL OR h.Guid = ?) " +
                    "AND (? IS NULL OR h.IsDirty = ?) " +                    
                    "GROUP BY h.Guid";

                // Each optional argument is bound twice, in the order of its placeholders. For
                // example, siteId null and id 7 turn the site test into 'NULL IS NULL' and keep
                // only Id 7.
                return dbQuery.Query<HeadCountModel>(sql, siteId,siteId, id, id, guid, guid, isDirty, isDirty).ToList();
            }
        }

        public IList<HeadCountDTO> GetDTO(int? id, bool? isDirty)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                var sql = "SELECT h.Guid,h.Id, h.SiteId, h.Name, h.Description, h.TotalCount, " +
                    "h.HeadCountOn, h.HeadCountBy, h.ProgramName, h.GroupName, h.SessionName, " +
                    "h.TypeId, h.IsDirty " +
                    "FROM HeadCount h " +                   
                    "WHERE (? IS NULL OR h.Id = ?) " +                    
                    "AND (? IS NULL OR h.IsDirty = ?) ";

                // With both arguments null, every HeadCount row in the database is returned.
                return dbQuery.Query<HeadCountDTO>(sql, id, id, isDirty, isDirty).ToList();
            }
        }
    }
}
