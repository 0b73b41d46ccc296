/*
 * Reads child-related tables from the shared connection, holding Database.locker for the whole of
 * each query so threads take turns on it. The *MaxUpdatedOn methods load a site's rows and reduce
 * them to the newest parsed UpdatedOn. The list queries put the site id into the SQL text as an
 * int and bind the other values as parameters. Each optional filter is written as "? IS NULL OR
 * ...", so one statement serves both filtered and unfiltered calls. Saving and deleting come from
 * BaseDAL.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    /// <summary>
    /// Queries for children, medical records, parents and documents; most of them scope to
    /// App.CurrentSite.
    /// </summary>
    public class ChildDAL : BaseDAL
    {
        /// <summary>
        /// Unlike AttendanceDAL, which takes App.DB, this receives the Database from its caller;
        /// BaseDAL keeps it as dbProvider for every query below.
        /// </summary>
        public ChildDAL(Database dbProvider) : base(dbProvider)
        {
        }
       
        /// <summary>
        /// Each *MaxUpdatedOn method returns the newest UpdatedOn for the site, or the minimum date
        /// when there are no rows, so the first sync pulls everything.
        /// </summary>
        public DateTime GetChildProfileMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                // Only the site filter runs in SQL. Max runs in memory after ToList because
                // UpdatedOn is stored as text and has to go through DateTime.Parse row by row.
                List<Child> children = dbProvider.GetDatabase().Table<Child>().Where(x => x.SiteId == siteId).ToList();
                if (children == null || (children != null && children.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                // A null UpdatedOn counts as the minimum date, so a site whose rows all lack it
                // returns the same value as an empty site. A non-null string that does not parse
                // throws FormatException out of the method.
                return children.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }         
        }

        /// <summary>
        /// Same reduction over ChildDoc rows, and in the two methods below over ChildMedical and
        /// ChildContact. Only SiteId is filtered, so inactive rows also take part in the max.
        /// </summary>
        public DateTime GetChildMedicalDocMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                List<ChildDoc> childDocs = dbProvider.GetDatabase().Table<ChildDoc>().Where(x => x.SiteId == siteId).ToList();
                if (childDocs == null || (childDocs != null && childDocs.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                return childDocs.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }

        public DateTime GetChildMedicalMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                List<ChildMedical> childMedicals = dbProvider.GetDatabase().Table<ChildMedical>().Where(x => x.SiteId == siteId).ToList();
                if (childMedicals == null || (childMedicals != null && childMedicals.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                return childMedicals.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }

        public DateTime GetChildContactMaxUpdatedOn(int siteId)
        {
            lock (Database.locker)
            {
                List<ChildContact> childContacts = dbProvider.GetDatabase().Table<ChildContact>().Where(x => x.SiteId == siteId).ToList();
                if (childContacts == null || (childContacts != null && childContacts.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                return childContacts.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }
        
        /// <summary>
        /// Children that this contact may pick up (CanPickup = 1) at the current site;
        /// App.CurrentSite must not be null.
        /// </summary>
        public IList<ChildModel> GetChildrenByContact(int contactId, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                // Both the Child row and the ChildContact link must carry the current site id, so
                // a link stored under another site is left out. isActive filters only the Child
                // row, never the link.
                var query = "SELECT C.Id, C.SiteId, C.ParentId, C.Key, C.FirstName, C.LastName, C.PhotoName, C.DOB, C.SchoolId, C.Instruction, C.IsVegetarian, C.IsGlutenFree, C.IsUseInhaler, C.IsUseEpiPen, C.IsImmunized FROM Child C " +
                            "INNER JOIN ChildContact cc ON cc.ChildId = C.Id " +
                            "WHERE cc.CanPickup = 1 AND cc.ContactId = ? AND C.SiteId = {0} AND cc.SiteId = {0} AND (? IS NULL OR ? = C.IsActive)";
                query = String.Format(query, App.CurrentSite.Id);
                return connection.Query<ChildModel>(query, contactId, isActive, isActive);
            }
        }

        
        public IList<ChildModel> GetChildList(bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();

                // The rows are ordered by FirstName alone, so children who share a first name come
                // back in no set order.
                var query = "SELECT c.Id, c.SiteId, c.ParentId, c.Key, c.GenderId, c.Ethnicity, c.KnownName, c.FirstName, c.LastName, c.PhotoName, c.Classroom, " +
                            "c.DOB, c.SchoolId, c.SchoolName, c.Instruction, c.IsVegetarian, c.IsGlutenFree,C.IsUseInhaler, C.IsUseEpiPen, C.IsImmunized, c.WearsGlasses," +
                            "c.HearingAid, c.LanguageSpoken, c.IsTetanusImmunised, c.SwimmingCompetency, c.AllowPhotoTag, c.Year, c.DoctorName, c.DoctorContact, c.StreetNum," +
                            "c.Address,c.Suburb, c.City, c.Country, c.PostCode " +
                            "FROM Child c WHERE c.SiteId = {0} AND (? IS NULL OR ? = c.IsActive) ORDER BY c.FirstName";
                // Falls back to the saved Settings.CurrentSiteId when no site is loaded yet, so
                // the list still works before App.CurrentSite is set.
                var siteId = 0;
                if (App.CurrentSite == null)
                {
                    siteId = Settings.CurrentSiteId;
                }
                else
                {
                    siteId = App.CurrentSite.Id;
                }
                query = String.Format(query, siteId); 
                // The two isActive values fill the single "? IS NULL OR ? = c.IsActive" pair. With
                // null, every child at the site is returned, active or not.
                return connection.Query<ChildModel>(query, isActive, isActive);
            }
        }

        /// <summary>
        /// A null childId returns medical rows for every child at the site; each nullable filter is
        /// bound twice.
        /// </summary>
        public IList<ChildMedicalModel> GetAllMedical(int? childId = null, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();

                var query = "SELECT c.Id, c.SiteId, c.Key, c.ChildId, c.Name, c.Symptoms, c.Severity, c.Description, c.MedicationDesc, c.Treatment, c.TreatmentDesc, c.DoctorName, c.DoctorContact " +
                            "FROM ChildMedical c WHERE (? IS NULL OR ? = c.ChildId) AND c.SiteId = {0} AND (? IS NULL OR ? = c.IsActive)";
                query = String.Format(query, App.CurrentSite.Id);    
                // Example: childId 12 with isActive null gives "(12 IS NULL OR 12 = c.ChildId)"
                // and "(NULL IS NULL OR ...)". That returns all of child 12's medical records at
                // the current site, active or inactive.
                return connection.Query<ChildMedicalModel>(query, childId, childId, isActive, isActive);
            }
        }

        /// <summary>
        /// Each nullable argument adds a filter only when non-null; the eight bound values follow
        /// the order of the placeholders, in pairs.
        /// </summary>
        public IList<ParentModel> GetParents(int? id, int? contactId, bool? hasMissingSignature, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var query = "SELECT p.Id, p.SiteId, p.Key, p.ContactId,p.FirstName, p.LastName, p.PhotoName, p.Landline, p.Office, p.Mobile, p.ReviewDate, p.HasMissingSignature " +
                            "FROM Parent p WHERE (? IS NULL OR p.Id = ? ) AND (? IS NULL OR p.ContactId = ?) AND (? IS NULL OR ? = p.HasMissingSignature) AND (? IS NULL OR ? = p.IsActive) AND p.SiteId = {0}";
                query = String.Format(query, App.CurrentSite.Id);
                // Example: id null, contactId 40, hasMissingSignature true and isActive null keep
                // only current-site parents with ContactId 40 and HasMissingSignature set, because
                // the id and isActive pairs reduce to true. Only isActive has a default, so
                // callers must pass the other three, even as null.
                return connection.Query<ParentModel>(query, id, id, contactId, contactId, hasMissingSignature, hasMissingSignature, isActive, isActive);
            }
        }

        public IList<ChildDocModel> GetMedicalDocuments(int childId, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var query = "SELECT doc.Id, doc.SiteId, doc.Key, doc.ChildId, doc.DocTypeId, doc.FileName, doc.Name " +
                            "FROM ChildDoc doc WHERE doc.SiteId = {0} AND doc.ChildId = ? AND (? IS NULL OR ? = doc.IsActive) ";
                query = String.Format(query, App.CurrentSite.Id);

                // Unlike GetAllMedical, childId is not nullable here, so the result is always
                // limited to one child.
                return connection.Query<ChildDocModel>(query, childId, isActive, isActive);
            }
        }

        /// <summary>
        /// Custody documents for one child and contact pair; the overload below drops the contact
        /// filter.
        /// </summary>
        public IList<ChildContactDocModel> GetCustodyDocument(int childId, int contactId, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var query = "SELECT doc.Id, doc.SiteId, doc.Key, doc.ChildContactId, doc.ChildId, doc.ContactId, doc.DocTypeId, doc.Name, doc.FileName " +
                            "FROM ChildContactDoc doc WHERE doc.ChildId = ? AND doc.ContactId = ? AND doc.SiteId = {0} AND (? IS NULL OR ? = doc.IsActive) ";
                query = String.Format(query, App.CurrentSite.Id);
                // childId, contactId and then the isActive pair are bound in placeholder order.
                // Swapping the first two would filter each id against the other column without any
                // error.
                return connection.Query<ChildContactDocModel>(query, childId, contactId, isActive, isActive);
            }
        }

        public IList<ChildContactDocModel> GetCustodyDocument(int childId, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var connection = dbProvider.GetDatabase();
                var query = "SELECT doc.Id, doc.SiteId, doc.Key, doc.ChildContactId, doc.ChildId, doc.ContactId, doc.DocTypeId, doc.Name, doc.FileName " +
                            "FROM ChildContactDoc doc WHERE doc.ChildId = ? AND doc.SiteId = {0} AND (? IS NULL OR ? = doc.IsActive) ";
                query = String.Format(query, App.CurrentSite.Id);
                // Without a contact filter, this returns the custody documents of every contact
                // linked to the child at the current site.
                return connection.Query<ChildContactDocModel>(query, childId, isActive, isActive);
            }
        }
    }
}
