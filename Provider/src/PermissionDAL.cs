/*
 * Lists a user's permission names and removes all of a user's permission rows, each while holding
 * the shared Database.locker.
 */
using SQLite;
using System.Collections.Generic;

namespace Provider
{
    public class PermissionDAL : BaseDAL
    {		
		public PermissionDAL(Database dbProvider) :base(dbProvider)
        {

        }

        public IList<Permission> GetPermissions(int userId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                var sql = "SELECT p.UserId, p.Name FROM Permission p WHERE p.UserId = ?";
                return dbQuery.Query<Permission>(sql, userId);
            }
        }

        public int DeletePermissionByUser(int userId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                var sql = "DELETE FROM Permission WHERE UserId = ?";
                // Returns how many permission rows were deleted, which is 0 when the user had
                // none.
                return dbQuery.Execute(sql, userId);
            }
        }
    }
}
