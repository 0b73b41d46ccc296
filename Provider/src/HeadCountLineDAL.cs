/*
 * Reads HeadCountLine rows as HeadCountLineModel or as HeadCountLineDTO. Both use the pattern '?
 * IS NULL OR column = ?', so any filter given as null is ignored. Both queries hold the shared
 * Database.locker, and neither filters by site, so with all arguments null they return every line
 * in the table.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class HeadCountLineDAL:BaseDAL
    {
        public HeadCountLineDAL(Database dbProvider) : base(dbProvider)
        {

        }
        
        public IList<HeadCountLineModel> GetLines(int? hcId,string hcGuid, bool? isHclDirty)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // A line can be matched by the head count's numeric Id, by its Guid, or by both;
                // when both are given, a line must match both.
                var sql = "SELECT hcl.Guid, hcl.HeadCountGuid, hcl.Id, hcl.HeadCountId, " +
                    "hcl.ChildId, hcl.DayCount, hcl.ChildName, hcl.ChildPhoto, " +
                    "hcl.AttendanceId, hcl.IsAccounted, hcl.Notes, " +
                     "hcl.HeadCountOn, hcl.HeadCountBy, hcl.IsDirty, hcl.Status, hcl.IsActive, " +
                    "hcl.Temperature " +
                    "FROM HeadCountLine hcl " +                   
                    "WHERE (? IS NULL OR hcl.HeadCountId = ?) " +
                    "AND (? IS NULL OR hcl.HeadCountGuid = ?) " +                    
                    "AND (? IS NULL OR hcl.IsDirty = ?)";

                // The arguments come in pairs that match the placeholder pairs. For example, hcId
                // null, hcGuid 'abc' and isHclDirty true select the dirty lines of head count
                // 'abc', whatever their HeadCountId.
                return dbQuery.Query<HeadCountLineModel>(sql, hcId,hcId,hcGuid, hcGuid, isHclDirty, isHclDirty).ToList();
            }
        }

        public IList<HeadCountLineDTO> GetLinesDTO(string hcGuid, bool? isHclDirty)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // The same columns as GetLines are listed in a different order. sqlite-net maps
                // columns to properties by name, so the order does not change the result. Only the
                // Guid and dirty filters exist here.
                var sql = "SELECT hcl.Guid, hcl.HeadCountGuid, hcl.Id, hcl.HeadCountId, " +
                    "hcl.ChildId, hcl.DayCount, hcl.ChildName, hcl.ChildPhoto, " +
                    "hcl.AttendanceId, hcl.IsAccounted, hcl.Notes, hcl.Temperature, " +
                    "hcl.HeadCountOn, hcl.HeadCountBy, hcl.IsDirty, hcl.IsActive, hcl.Status " +
                    "FROM HeadCountLine hcl " +                   
                    "WHERE (? IS NULL OR hcl.HeadCountGuid = ?) " +                    
                    "AND (? IS NULL OR hcl.IsDirty = ?)";

                return dbQuery.Query<HeadCountLineDTO>(sql, hcGuid, hcGuid, isHclDirty, isHclDirty).ToList();
            }
        }
    }
}
