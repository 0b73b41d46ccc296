/*
 * Serves a site's group-filter data: the latest change times of OrgGroup and ChildOrgGroup, the
 * active groups and their child memberships, and each user's saved GroupFilter and BasicFilter. It
 * also deletes inactive groups and saved group filters. The max-date methods parse string
 * UpdatedOn columns to DateTime, and every method holds Database.locker while it works with the
 * database.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class FilterDAL : BaseDAL
    {
        public FilterDAL() : base(App.DB)
        {

        }

        public DateTime GetGroupingMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                var orgGroup = dbProvider.GetDatabase().Table<OrgGroup>().Where(x => x.SiteId == siteId).ToList();
                // An empty result for the site returns the fixed minimum date, since Max over no
                // rows would throw.
                if (orgGroup == null || (orgGroup != null && orgGroup.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                // UpdatedOn is stored as text, so each value is parsed. A null counts as the
                // minimum date, and any string DateTime.Parse cannot read throws FormatException
                // out of this method.
                return orgGroup.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }

        public DateTime GetChildGroupingMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                var childorgGroup = dbProvider.GetDatabase().Table<ChildOrgGroup>().Where(x => x.SiteId == siteId).ToList();
                if (childorgGroup == null || (childorgGroup != null && childorgGroup.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                // ChildOrgGroup rows follow the same rules: a null UpdatedOn counts as the minimum
                // date and unreadable text throws.
                return childorgGroup.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }



        public IList<OrgGroup> GetAll(int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                var sql = "SELECT * FROM OrgGroup WHERE SiteId = ? AND IsActive = 1";
                // Inactive groups are left out of the result rather than returned with a flag.
                return dbQuery.Query<OrgGroup>(sql, siteId).ToList();
            }
        }

        public GroupFilter GetUserSelectedGroup(int userId, int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                string sql = "SELECT * FROM GroupFilter WHERE UserId = ? AND SiteId = ?";
                // Only the first matching row is returned, or null when the user has no saved
                // group filter for the site; any further rows for the same user and site are
                // ignored.
                return dbQuery.Query<GroupFilter>(sql, userId, siteId).FirstOrDefault();
            }
        }

        public IList<ChildOrgGroup> GetChildOrgGroupList(int groupId, int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                string sql = "SELECT * FROM ChildOrgGroup WHERE GroupId = ? AND SiteId = ? AND IsActive = 1";
                // Returns the active child memberships of one group at the site; inactive links
                // are not included.
                return dbQuery.Query<ChildOrgGroup>(sql, groupId, siteId).ToList();
            }
        }

        public BasicFilter GetBasicFilter(int userId, int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                string sql = "SELECT * FROM BasicFilter WHERE UserId = ? AND SiteId = ?";
                // FirstOrDefault gives null when no basic filter is saved for this user and site.
                return dbQuery.Query<BasicFilter>(sql, userId, siteId).FirstOrDefault();
            }
        }

        public int DeleteInActiveOrgGroup()
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // This delete has no site condition, so inactive groups of every site are removed;
                // the return value is the number of rows deleted.
                string sql = "DELETE FROM OrgGroup WHERE IsActive = 0";
                return dbQuery.Execute(sql);
            }
        }

        public int DeleteGroupFilter(int groupId, int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                string sql = "DELETE FROM GroupFilter WHERE GroupId = ? AND SiteId = ?";
                // Removes every user's saved filter that points at the group at this site and
                // returns how many rows went.
                return dbQuery.Execute(sql, groupId, siteId);
            }
        }

        public int DeleteGroupFilter(GroupFilter groupFilter)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // sqlite-net deletes by the object's mapped primary key; the return value is the
                // affected row count.
                return dbQuery.Delete(groupFilter);
            }
        }

        public bool IsGroupActive(int groupId, int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                string sql = "SELECT * FROM OrgGroup WHERE Id = ? AND SiteId = ? And IsActive = 1";
                // The matching rows are loaded and counted in memory. The result is true only when
                // the group exists at the site and is active.
                return dbQuery.Query<OrgGroup>(sql, groupId, siteId).Count() > 0;
            }
        }

    }
}
