/*
 * Reads active child notes from the local database, newest UpdatedOn first. One overload filters
 * by child and site, the other by site only.
 */
using System.Collections.Generic;
using System.Linq;

namespace Provider.Version1
{
    public partial class Business
    {
        public Business()
        {
        }

        public class Child
        {
            public IList<ChildNote> GetNotes(int childId, int siteId)
            {
                // Every read takes the shared Database.locker, so it is serialized with any other
                // code that locks the same object. ToList runs inside the lock, so the query
                // finishes before the lock is released.
                lock (Database.locker)
                {
                    return App.DB.GetDatabase()
                        .Table<ChildNote>()
                        .Where(x => x.ChildId == childId && x.SiteId == siteId && x.IsActive)
                        .Select(x => x)
                        .OrderByDescending(x => x.UpdatedOn)
                        .ToList();
                }
            }

            public IList<ChildNote> GetNotes(int siteId)
            {
                lock (Database.locker)
                {
                    return App.DB.GetDatabase()
                        .Table<ChildNote>()
                        .Where(x => x.SiteId == siteId && x.IsActive)
                        .Select(x => x)
                        .OrderByDescending(x => x.UpdatedOn)
                        .ToList();
                }
            }
        }
    }
}
