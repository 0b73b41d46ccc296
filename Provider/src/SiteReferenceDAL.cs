/*
 * Reads and adds site reference rows by type under Database.locker. Saving first checks for an
 * existing pair of type and text, so the same pair is not inserted twice.
 */
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class SiteReferenceDAL : BaseDAL
    {
        public SiteReferenceDAL() : base(App.DB)
        { }

        public IList<SiteReference> GetReferences(int refType)
        {
            lock (Database.locker)
            {
                return this.dbProvider.GetDatabase().Table<SiteReference>().Where(x => x.TypeId == refType).ToList();
            }
        }

        public int SaveReference(int typeId, string reference)
        {
            lock (Database.locker)
            {
                var db = this.dbProvider.GetDatabase();
                var s = db.Table<SiteReference>().Where(x => x.TypeId == typeId && x.Reference == reference).FirstOrDefault();
                if (s == null)
                {
                    var item = new SiteReference()
                    {
                        TypeId = typeId,
                        Reference = reference
                    };
                    return db.Insert(item);
                }
                else
                {
                    // Example: if a row with this type and text already exists with Id 5, 5 is
                    // returned. Otherwise the new row is inserted, and Insert's result, the number
                    // of rows added, is returned.
                    return s.Id;
                }
            }
        }
    }
}
