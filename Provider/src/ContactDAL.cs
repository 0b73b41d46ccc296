/*
 * Reads contacts and custody documents for a site from the shared connection, holding
 * Database.locker while each method runs. Two methods reduce a site's Contact or ChildContactDoc
 * rows to the newest parsed UpdatedOn, or to the minimum date when there are none. The two list
 * queries join Contact to ChildContact on the contact id. They format site and id values into the
 * SQL text and bind each optional filter twice, once for each placeholder in its pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    /// <summary>
    /// Contact queries joined with ChildContact, scoped to a site.
    /// </summary>
    public class ContactDAL : BaseDAL
    {
        public ContactDAL(Database dbProvider) : base(dbProvider)
        {
        }
        
        public DateTime GetContactMaxUpdated(int siteId)
        {
            lock (Database.locker)
            {
                // Only SiteId is filtered, so inactive contacts still count toward the max; a null
                // UpdatedOn counts as the minimum date.
                List<Contact> contacts = dbProvider.GetDatabase().Table<Contact>().Where(x => x.SiteId == siteId).ToList();
                if (contacts == null || (contacts != null && contacts.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                return contacts.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }         
        }

        public DateTime GetCustodyDocMaxUpdated(int siteId)
        {
            lock (Database.locker)
            {
                // Same reduction over ChildContactDoc, the custody-document table that ChildDAL's
                // GetCustodyDocument reads.
                List<ChildContactDoc> custodyDocs = dbProvider.GetDatabase().Table<ChildContactDoc>().Where(x => x.SiteId == siteId).ToList();
                if (custodyDocs == null || (custodyDocs != null && custodyDocs.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                return custodyDocs.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }

        
        /// <summary>
        /// Lists contacts not allowed to pick up (CanPickup = 0); isActive filters both Contact and
        /// ChildContact rows.
        /// </summary>
        public IList<ContactModel> GetAllUnauthorizedContacts(int siteId, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                // A contact linked to several children yields one row per ChildContact, each with
                // its own ChildContactId and ChildId. Every row has CanPickup 0, so the order is
                // in effect by Type and then FirstName.
                var query = "SELECT c.Id, c.SiteId, c.Key, c.FirstName, c.LastName, c.PhotoName, cc.Relation, c.Type, cc.CanPickup, cc.ActionOnAppear, c.Landline, c.Office, c.Mobile, cc.OtherRelation, cc.SocialWorkerId,cc.Id AS ChildContactId,cc.ChildId " +
                            "FROM Contact c INNER JOIN ChildContact cc ON c.Id = cc.ContactId " +
                            "WHERE c.SiteId = {0} AND cc.SiteId = {0} " +
                            "AND (? IS NULL OR ? = c.IsActive) AND (? IS NULL OR ? = cc.IsActive) AND cc.CanPickup = 0 ORDER BY c.Type, cc.CanPickup, c.FirstName ";
                query = String.Format(query, siteId);
                // The four isActive values fill both pairs in order, so one flag applies to
                // Contact and ChildContact alike. For example, true keeps only rows where both are
                // active.
                return connection.Query<ContactModel>(query, isActive, isActive, isActive, isActive);
            }
        }

        /// <summary>
        /// The child ids are joined as ints into the IN list. An empty childIds gives "IN ()",
        /// which SQLite accepts and which returns no rows.
        /// </summary>
        public IList<ContactModel> GetAllContactByChildren(IEnumerable<int> childIds, int? contactType = null, int? canPickup = null, bool? isActive = null)
        {
            lock (Database.locker)
            {
                // Example: childIds {3, 8} become "3,8", and the clause reads "cc.ChildId IN
                // (3,8)".
                var ids = string.Join(",", childIds.Select(x => Convert.ToString(x)));
                var connection = dbProvider.GetDatabase();
                var query = "SELECT c.Id, c.SiteId, c.Key, c.FirstName, c.LastName, c.PhotoName, cc.Relation, c.Type, cc.CanPickup, cc.ActionOnAppear, c.Landline, c.Office, c.Mobile, cc.OtherRelation, cc.SocialWorkerId, cc.Id AS ChildContactId, cc.ChildId, " +
                            "c.StreetNum, c.Address, c.Suburb, c.City, c.Country, c.PostCode " +
                            "FROM Contact c INNER JOIN ChildContact cc ON c.Id = cc.ContactId " +
                            "WHERE cc.ChildId IN ({0}) AND (? IS NULL OR c.Type = ?) AND (? IS NULL OR cc.CanPickup = ?) AND c.SiteId = {1} AND cc.SiteId = {1} " +
                            "AND (? IS NULL OR ? = c.IsActive) AND (? IS NULL OR ? = cc.IsActive) ORDER BY c.Type, cc.CanPickup, c.FirstName ";
                // {0} is the id list and {1} the current site, which is used for both tables;
                // App.CurrentSite must be set.
                query = String.Format(query, ids, App.CurrentSite.Id);
                // The eight values follow the placeholder pairs in order: contactType, then
                // canPickup, then isActive for Contact and again for ChildContact. For example,
                // canPickup 1 with the rest null returns only the links that allow pickup for
                // those children.
                return connection.Query<ContactModel>(query, 
                                                        contactType, 
                                                        contactType, 
                                                        canPickup, 
                                                        canPickup, 
                                                        isActive, 
                                                        isActive, 
                                                        isActive, 
                                                        isActive);
            }
        }
    }
}
