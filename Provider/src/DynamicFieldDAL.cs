/*
 * Reads DynamicFieldData rows from the local SQLite database for one site. It can return the
 * newest UpdatedOn value among them, or the active fields whose EntityName is 1 to 4 that are
 * linked to a child's contacts or to a parent's contact. Every query holds the shared
 * Database.locker for its whole run, so these calls are serialised with the other data-access
 * classes that lock the same object.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class DynamicFieldDAL : BaseDAL
    {
        public DynamicFieldDAL(Database dbProvider) : base(dbProvider)
        {

        }
               
        public DateTime GetMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                var dynamicFieldData = dbProvider.GetDatabase().Table<DynamicFieldData>().Where(x => x.SiteId == siteId).ToList();
                // With no rows for the site, the fixed minimum date is returned, because Max over
                // an empty sequence would throw InvalidOperationException.
                if(dynamicFieldData == null || (dynamicFieldData != null && dynamicFieldData.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                // A row whose UpdatedOn is null counts as the minimum date, so it never raises the
                // result above a real timestamp.
                return dynamicFieldData.Max(x => x.UpdatedOn != null ? x.UpdatedOn : DateTime.Parse(Constants.MinimumDateString));
            }
        }

        public IList<DynamicFieldData> GetDynamicAddressByChildId(int siteId, int childId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // The join runs from field to contact, then to the child-contact link, then to the
                // child, and all four tables are filtered to the same site. That is why siteId is
                // bound four times before childId. A child with three linked contacts can return
                // fields for all three.
                var sql = "SELECT dField.* FROM DynamicFieldData dField " +
                    "INNER JOIN Contact c ON c.Id = dField.EntityId " +
                    "INNER JOIN ChildContact cc ON cc.ContactId = c.Id " +
                    "INNER JOIN Child child ON child.Id = cc.ChildId " +
                    "WHERE dField.SiteId = ? AND c.SiteId = ? AND cc.SiteId = ? AND child.SiteId = ? " +
                    "AND dField.IsActive = 1 " + 
                    "AND EntityName IN (1,2,3,4) AND child.Id = ? ";

                return dbQuery.Query<DynamicFieldData>(sql, siteId, siteId, siteId, siteId, childId);               
                 
            }
        }

        public IList<DynamicFieldData> GetDynamicAddressByParentId(int siteId, int parentId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // Here the field's EntityId is matched to the parent's ContactId, so the fields
                // belong to the parent's contact record, while parentId is compared with Parent.Id
                // and not with the contact.
                var sql = "SELECT dField.* FROM DynamicFieldData dField " +
                    "INNER JOIN Parent p ON p.ContactId = dField.EntityId " +
                    "WHERE dField.SiteId = ? AND p.SiteId = ? " +
                    "AND dField.IsActive = 1 " +
                    "AND EntityName IN (1,2,3,4) AND p.Id = ? ";

                return dbQuery.Query<DynamicFieldData>(sql, siteId, siteId, parentId);

            }
        }

    }
}
