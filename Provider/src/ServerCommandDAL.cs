/*
 * Reads and deletes ServerCommand rows on the shared connection, holding Database.locker for each
 * call.
 */
using SQLite;
using System.Collections.Generic;

namespace Provider
{
    public class ServerCommandDAL : BaseDAL
    {
        public ServerCommandDAL() : base(App.DB)
        { }

        public IList<ServerCommand> Get()
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "SELECT * FROM ServerCommand";
                return db.Query<ServerCommand>(sql);
            }
        }

        public void Delete(int id)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                string sql = "DELETE FROM ServerCommand WHERE Id = ?";
                // Deletes the row whose Id matches; the scalar result is discarded, so callers get
                // no count of removed rows.
                db.ExecuteScalar<ServerCommand>(sql, id);
            }
        }
    }
}
