/*
 * Reads parents and parent notes from SQLite. It gives the newest change time per site, parents by
 * optional filters or by a list of ids, notes by optional filters, and the parents who have a
 * child with a missing-signature attendance. GetParents and GetParentNotes take the site from
 * App.CurrentSite rather than an argument, and both GetParents overloads reach the database
 * through App.DB instead of the instance's dbProvider. Every method holds the shared
 * Database.locker for its whole query.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Provider
{
    public class ParentDAL : BaseDAL
    {
        public ParentDAL() : base(App.DB)
        {

        }

        #region Parents
        public DateTime GetParentMaxUpdated(int siteId)
        {
            lock (Database.locker)
            {
                var parent = dbProvider.GetDatabase().Table<Parent>().Where(x => x.SiteId == siteId).ToList();
                // No parents for the site gives the fixed minimum date rather than an exception
                // from Max on an empty list.
                if (parent == null || (parent != null && parent.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                // UpdatedOn is a string. Nulls count as the minimum date, and an unreadable value
                // makes DateTime.Parse throw FormatException.
                return parent.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }

        public DateTime GetParentNoteMaxUpdated(int siteId)
        {
            lock (Database.locker)
            {
                var parentNote = dbProvider.GetDatabase().Table<ParentNote>().Where(x => x.SiteId == siteId).ToList();
                if (parentNote == null || (parentNote != null && parentNote.Count() == 0))
                {
                    return DateTime.Parse(Constants.MinimumDateString);
                }
                // ParentNote rows follow the same parsing rule and the same empty-site fallback.
                return parentNote.Max(x => x.UpdatedOn != null ? DateTime.Parse(x.UpdatedOn) : DateTime.Parse(Constants.MinimumDateString));
            }
        }



        public IList<ParentModel> GetParents(int? id = null, int? contactId = null, bool? hasMissingSignature = null, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var dbQuery = App.DB.GetDatabase();
                // Each optional filter is a '? IS NULL OR column = ?' pair, so a null argument
                // drops that test; the site test cannot be dropped.
                var sql = @"SELECT p.Id,p.IsActive, p.SiteId, p.Key, p.ContactId,p.FirstName, p.LastName, p.PhotoName, 
         p.Landline, p.Office, p.Mobile, p.ReviewDate, p.HasMissingSignature, p.StreetNum, 
         p.Address, p.Suburb, p.City, p.Country, p.PostCode
         FROM Parent p 
         WHERE (? IS NULL OR p.Id = ? ) AND (? IS NULL OR p.ContactId = ?) AND (? IS NULL OR p.HasMissingSignature = ?) AND (? IS NULL OR p.IsActive = ?)
AND p.SiteId = ?";

                // The arguments must stay in placeholder order: id twice, contactId twice,
                // hasMissingSignature twice, isActive twice, then the current site's Id. A call
                // with only contactId 40 returns every parent of the current site whose ContactId
                // is 40.
                return dbQuery.Query<ParentModel>(sql, id, id, contactId, contactId, hasMissingSignature, hasMissingSignature, isActive, isActive, App.CurrentSite.Id);
            }
        }

        public IList<ParentModel> GetParents(IEnumerable<int> parentIds, bool? isActive = null)
        {
            lock (Database.locker)
            {
                // parentIds is enumerated once into a list, so the placeholders and the bound
                // values come from the same sequence.
                var parentIdList = parentIds.ToList();
                // One '?' is built per id, so ids {4, 9} give 'p.id IN (?,?)'; with no ids the
                // list is empty, and SQLite then matches nothing.
                string parentIdPlaceholders = string.Join(",", parentIdList.Select(x => "?"));
                // The values must follow placeholder order: the ids first, then isActive twice,
                // then the site. For ids {4, 9} and isActive true, this is [4, 9, true, true, site
                // Id].
                var args = parentIdList.Cast<object>().ToList();
                args.Add(isActive);
                args.Add(isActive);
                args.Add(App.CurrentSite.Id);
                var dbQuery = App.DB.GetDatabase();
                var sql = $@"SELECT p.Id,p.IsActive, p.SiteId, p.Key, p.ContactId,p.FirstName, p.LastName, p.PhotoName, 
         p.Landline, p.Office, p.Mobile, p.ReviewDate, p.HasMissingSignature, p.StreetNum, 
         p.Address, p.Suburb, p.City, p.Country, p.PostCode
         FROM Parent p 
         WHERE p.id IN ({parentIdPlaceholders}) AND (? IS NULL OR p.IsActive = ?)
AND p.SiteId = ?";

                return dbQuery.Query<ParentModel>(sql, args.ToArray());
            }
        }

        public IList<ParentNoteModel> GetParentNotes(int? id, int? parentId, bool? isActive = null)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // Notes are filtered like parents: each null argument removes its test, and the
                // site comes from App.CurrentSite.
                var sql = @"SELECT pNote.IsActive, pNote.Id, pNote.SiteId, pNote.Key, pNote.ParentId, pNote.Note, pNote.NoteDate, pNote.ExpiryDate
         FROM ParentNote pNote 
         WHERE (? IS NULL OR pNote.Id = ? ) AND (? IS NULL OR pNote.ParentId = ?) AND (? IS NULL OR pNote.IsActive = ?)
AND pNote.SiteId = ?";

                return dbQuery.Query<ParentNoteModel>(sql, id, id, parentId, parentId, isActive, isActive, App.CurrentSite.Id);
            }
        }

        public IList<ParentModel> GetParentMissingSignatures(int siteId)
        {
            lock (Database.locker)
            {
                var dbQuery = dbProvider.GetDatabase();
                // The inner joins keep only active parents who have an active child with at least
                // one MissingSignatureAttendance row at the site. GROUP BY p.Id turns a parent
                // with two such children, or several such rows, into one result row. The address
                // columns are not selected, so those ParentModel fields keep their defaults.
                var sql = @"SELECT p.Id,p.IsActive, p.SiteId, p.Key, p.ContactId,p.FirstName, p.LastName, p.PhotoName, 
         p.Landline, p.Office, p.Mobile, p.ReviewDate, p.HasMissingSignature
         FROM Parent p
         INNER JOIN Child c ON c.ParentId = p.Id
         INNER JOIN MissingSignatureAttendance s ON s.ChildId = c.Id
         WHERE p.IsActive = 1 AND c.IsActive = 1 AND s.SiteId = ? AND p.SiteId = ? AND c.SiteId = ?
         GROUP BY p.Id";
                
                return dbQuery.Query<ParentModel>(sql, siteId, siteId, siteId);
            }
        }
        #endregion
    }
}
