/*
 * Reads and removes local app users and the rows tied to them, and replaces a user's permissions
 * and site access in one transaction. Each database step holds Database.locker. Remove deletes the
 * user first, and only then clears that user's access sites, permissions, group filters and basic
 * filters, each in a separate statement.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class UserDAL : BaseDAL
    {
        public UserDAL() : base(App.DB)
        { }

        public IList<UserModel> Get()
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT A.Id, A.Username, A.ContactId, A.RoleId, A.Email, A.Mobile, A.FirstName, A.LastName, A.Image, A.PinCode, A.AccessToken, A.RefreshToken, A.TokenType, A.ExpiresIn, A.TokenExpire, A.TokenIssued " +
                    "FROM AppUser A;";

                // Only the listed columns are mapped onto UserModel; any other property keeps its
                // default.
                return db.Query<UserModel>(sql, new object[] { }).ToList();
            }
        }

        public UserModel Get(int userId)
        {
            // Loads every user and filters in memory; the result is null when no user has this Id.
            return Get().Where(x => x.Id == userId).FirstOrDefault();
        }

        /// <summary>
        /// Returns 0 without touching the database when userId is null or 0. Errors are logged and
        /// also return 0. The related-row deletes run only when RemoveUser deleted the user, and
        /// then its count is returned.
        /// </summary>
        public int Remove(int? userId)
        {
            if (userId.GetValueOrDefault() == 0)
            {
                return 0;
            }

            try
            {
                // Each Remove call takes the lock on its own, so another thread can run between
                // the user delete and the related deletes.
                var ret = RemoveUser(userId);
                if (ret <= 0)
                {
                    return 0;
                }
                RemoveAccessSite(userId);
                RemovePermission(userId);
                RemoveGroupFilter(userId);
                RemoveBasicFilter(userId);

                return ret;
            }
            catch (Exception ex)
            {
                AppLogger.Instance.AddLog(AppLogLevel.Error, "UserDAL", "Delete", ex.Message, ex.StackTrace);
                return 0;
            }
        }

        public bool AnyUser()
        {
            lock (Database.locker)
            {
                var conn = dbProvider.GetDatabase();
                // True as soon as one AppUser row exists.
                return conn.Table<AppUser>().Select(i => i).Any();
            }
        }

        public int RemovePermission(int? userId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "DELETE FROM Permission WHERE UserId = ?;";
                // userId.Value throws InvalidOperationException on null, so callers pass a value;
                // Remove does so after its zero check. Returns the number of rows deleted.
                return db.Execute(sql, userId.Value);
            }
        }

        public int RemoveUser(int? userId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "DELETE FROM AppUser WHERE Id = ?;";
                return db.Execute(sql, userId.Value);
            }
        }

        public int RemoveAccessSite(int? userId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "DELETE FROM AccessSite WHERE UserId = ?;";
                return db.Execute(sql, userId.Value);
            }
        }

        public int RemoveGroupFilter(int? userId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "DELETE FROM GroupFilter WHERE UserId = ?";
                return db.Execute(sql, userId.Value);
            }
        }

        public int RemoveBasicFilter(int? userId)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "DELETE FROM BasicFilter WHERE UserId = ?";
                return db.Execute(sql, userId.Value);
            }
        }

        public bool SaveUserPermissionAndSites(int userId, IList<Permission> permissions, IList<AccessSite> accessSites)
        {
            // Holding the lock across the transaction keeps other threads that lock on it out
            // until commit or rollback. The nested DAL calls lock the same object on this thread
            // and pass straight through, because the lock is reentrant.
            lock (Database.locker)
            {
                var db = dbProvider.GetDatabase();
                try
                {
                    db.BeginTransaction();

                    var permissionDAL = new PermissionDAL(App.DB);
                    var siteDAL = new SiteDAL(App.DB);

                    // Existing rows for userId are deleted first, and then the given items are
                    // saved as they are; the items' own user ids are not checked against userId.
                    permissionDAL.DeletePermissionByUser(userId);
                    siteDAL.DeleteAccessSiteByUser(userId);
                    foreach (var item in permissions)
                    {
                        SaveOrUpdate(item);
                    }

                    foreach (var item in accessSites)
                    {
                        SaveOrUpdate(item);
                    }

                    db.Commit();

                    return true;
                }
                catch (Exception)
                {
                    // Any exception undoes every delete and save in the transaction and returns
                    // false, without logging.
                    db.Rollback();
                    return false;
                }
            }
        }
    }
}
