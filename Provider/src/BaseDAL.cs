/*
 * Gives the DAL classes generic save, delete and read-all helpers over one Database. Each helper
 * that touches the database takes the static Database.locker, so writes from any DAL run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class BaseDAL
    {
        /// <summary>
        /// Shared by subclasses such as AttendanceDAL, which pass in App.DB.
        /// </summary>
        protected Database dbProvider;
        public BaseDAL(Database dbProvider)
        {
            this.dbProvider = dbProvider;
        }

        /// <summary>
        /// Inserts the item, or replaces the row that has the same primary key, and returns the
        /// affected row count.
        /// </summary>
        public int SaveOrUpdate<T>(T item)
        {
            var db = dbProvider.GetDatabase();            
            int affectedRows = 0;
            try
            {
                lock (Database.locker)
                {
                    affectedRows = db.InsertOrReplace(item);
                }
            }
            catch (Exception ex)
            {
                // A failure is logged rather than thrown, so callers see 0 affected rows instead
                // of an exception.
                AppLogger.Instance.AddLog(AppLogLevel.Error, "BaseDAL", "SaveOrUpdate", ex.Message, ex.StackTrace);
            }
            return affectedRows;
        }

        /// <summary>
        /// Deletes the row that matches the item's primary key and returns how many rows were
        /// removed.
        /// </summary>
        public int Delete<T>(T item)
        {
            lock (Database.locker)
            {
                return dbProvider.GetDatabase().Delete(item);
            }
        }

        public int DeleteAll<T>()
        {
            var db = dbProvider.GetDatabase();
            lock (Database.locker)
            {
                return db.DeleteAll<T>();
            }            
        }

        /// <summary>
        /// Finds the mapped table name for T, so T's table must have an IsActive column or the
        /// statement fails.
        /// </summary>
        public int DeleteInActive<T>()
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var query = String.Format("DELETE FROM \"{0}\" WHERE IsActive = 0", connection.GetMapping(typeof(T)).TableName);
                return connection.Execute(query);
            }
        }

        /// <summary>
        /// Deletes the items one by one while holding the lock once. The per-item counts are
        /// discarded, and an exception stops at the failing item, leaving the earlier deletions in
        /// place.
        /// </summary>
        public void DeleteAll<T>(IList<T> collection)
        {
            var db = dbProvider.GetDatabase();
            lock (Database.locker)
            {
                foreach (T item in collection)
                {
                    db.Delete(item);
                }
            }
        }

        /// <summary>
        /// Maps a table name to a typed List of that table's rows, returned as Object, so the
        /// caller must cast it. The match is exact and case-sensitive: an unknown name returns
        /// null, and a null name throws when Equals is called on it.
        /// </summary>
        public Object GetAll(string tableName)
        {
            lock (Database.locker)
            {
                var db = dbProvider.GetDatabase();

                if (tableName.Equals("AccessSite"))
                    return db.Table<AccessSite>().ToList();
                else if (tableName.Equals("AppLog"))
                    return db.Table<AppLog>().ToList();
                else if (tableName.Equals("AppUser"))
                    return db.Table<AppUser>().ToList();
                else if (tableName.Equals("Attendance"))
                    return db.Table<Attendance>().ToList();
                else if (tableName.Equals("Child"))
                    return db.Table<Child>().ToList();
                else if (tableName.Equals("ChildContact"))
                    return db.Table<ChildContact>().ToList();
                else if (tableName.Equals("ChildContactDTO"))
                    return db.Table<ChildContactDTO>().ToList();
                else if (tableName.Equals("ChildDoc"))
                    return db.Table<ChildDoc>().ToList();
                else if (tableName.Equals("ChildGroup"))
                    return db.Table<ChildGroup>().ToList();
                else if (tableName.Equals("ChildMedical"))
                    return db.Table<ChildMedical>().ToList();
                else if (tableName.Equals("Contact"))
                    return db.Table<Contact>().ToList();
                else if (tableName.Equals("Entity"))
                    return db.Table<Entity>().ToList();
                else if (tableName.Equals("HeadCount"))
                    return db.Table<HeadCount>().ToList();
                else if (tableName.Equals("HeadCountLine"))
                    return db.Table<HeadCountLine>().ToList();
                else if (tableName.Equals("MissingSignatureAttendance"))
                    return db.Table<MissingSignatureAttendance>().ToList();
                else if (tableName.Equals("Parent"))
                    return db.Table<Parent>().ToList();
                else if (tableName.Equals("ParentNote"))
                    return db.Table<ParentNote>().ToList();
                else if (tableName.Equals("Permission"))
                    return db.Table<Permission>().ToList();
                else if (tableName.Equals("RollCallTransaction"))
                    return db.Table<RollCallTransaction>().ToList();
                else if (tableName.Equals("ServerCommand"))
                    return db.Table<ServerCommand>().ToList();
                else if (tableName.Equals("SiteReference"))
                    return db.Table<SiteReference>().ToList();
                else if (tableName.Equals("SiteSetting"))
                    return db.Table<SiteSetting>().ToList();
                else if (tableName.Equals("FeederSchool"))
                    return db.Table<FeederSchool>().ToList();
                else if (tableName.Equals("SiteNote"))
                    return db.Table<SiteNote>().ToList();
                else if (tableName.Equals("ClockInOutTransaction"))
                    return db.Table<ClockInOutTransaction>().ToList();
                else
                    return null;
            }
        }
    }
}
