/*
 * Loads parent contacts, notes and missing-signature records into the local database, and reads
 * parent data back filtered for display. Save checks each contact's photo before saving. It
 * downloads the photo from the media server, or queues it for a later download when downloading is
 * off or the file cannot be stored. It then writes the contact and parent rows. All three save
 * methods report one unit of progress per item and stop with a null result when the callback
 * returns false. The read methods create a ParentDAL for each call and filter its rows in memory
 * against the site's current date.
 */
namespace Provider
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Linq;
    using Newtonsoft.Json;
    using System.Net;

    /** Parent function provider
        */
    public class ParentBLL : BaseBLL
    {
        /** Allow to download media from server if it is not exist locally
            */
        private bool isAllowMediaDownload = true;

        /** Constructor
            */
        public ParentBLL() { }

        /** Constructor
            */
        public ParentBLL(bool allowMediaDownload) => this.isAllowMediaDownload = allowMediaDownload;

        /** Save parent contact
            */
        public async Task<CommonResult<bool>> Save(int siteId, IList<ParentDTO> pContactList, System.Func<int, Task<bool>> progress = null)
        {
            var folderType = MediaStorage.Type.ContactProfile;
            var queue = new MediaQueueBLL();
            // Data stays false and IsSuccess stays true for a run that finishes; a cancelled run
            // returns null instead, so callers must check for null before reading the result.
            var result = new CommonResult<bool>() { IsSuccess = true, Data = false };
            var storage = MediaStorage.GetInstance(folderType);
            foreach (var pContact in pContactList)
            {
                // SAve photo
                if (pContact.PhotoName != null && !storage.IsFileExist(pContact.PhotoName))
                {
                    // Photo handling only happens when PhotoName is set and the file is not yet in
                    // local storage. With downloads disabled, the name and site id are queued so
                    // the photo can be fetched later.
                    if (isAllowMediaDownload)
                    {
                        // The download URL is built by formatting Constants.MediaRoot with the
                        // photo name.
                        var responseFile = await HttpUtil.GetRemoteFile(string.Format(Constants.MediaRoot, pContact.PhotoName));
                        if (responseFile.StatusCode != HttpStatusCode.NotFound)
                        {
                            // An empty path from SaveFile counts as a failed store. The failure is
                            // logged and the file is queued for another try, while the contact is
                            // still saved with its PhotoName.
                            if (string.IsNullOrEmpty(await storage.SaveFile(responseFile.Data, pContact.PhotoName)) && !string.IsNullOrEmpty(pContact.PhotoName))
                            {
                                AppLogger.Instance.AddLog(AppLogLevel.Warning, nameof(ParentBLL), nameof(Save),
                                                          $"Unable to parent contact image (Id: {pContact.Id})", "");
                                queue.SaveData(folderType, new MediaQueueData() { SiteId = siteId, FileName = pContact.PhotoName });
                            }
                        }
                        else if (responseFile.StatusCode == HttpStatusCode.NotFound)
                        {
                            // A 404 means the server has no such photo, so the name is cleared
                            // here. The parent row below then stores a null PhotoName instead of a
                            // name with no file behind it.
                            pContact.PhotoName = null;
                        }
                    }
                    else
                    {
                        queue.SaveData(folderType, new MediaQueueData() { SiteId = siteId, FileName = pContact.PhotoName });
                    }
                }

                // The contact row is written before the parent row for the same DTO, both under
                // the given siteId.
                var contact = pContact.GetContact(siteId);
                App.DB.SaveOrUpdate(contact);

                var parent = pContact.GetParent(siteId);
                // PhotoName is copied from the DTO after the photo step, so a name cleared by a
                // 404 reaches the stored parent row.
                parent.PhotoName = pContact.PhotoName;
                App.DB.SaveOrUpdate(parent);

                if (progress != null)
                {
                    // Progress is reported as one item per contact. A false reply stops the loop,
                    // and contacts already written stay written while the rest are skipped.
                    if (!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Warning, nameof(ParentBLL), nameof(Save), "Save parent contact task terminated", "");
                        return null;
                    }
                }
            }

            return result;
        }

        /** Save missing signature attendance
            */
        public async Task<CommonResult<bool>> SaveMissingSignature(int siteId, IList<MissingSignatureAttendance> missingSignatures, System.Func<int, Task<bool>> progress = null)
        {
            foreach (var missingSignature in missingSignatures)
            {
                // Each record is written as given, with no photo or date handling; the loop stops
                // early the same way Save does.
                App.DB.SaveOrUpdate(missingSignature);
                if (progress != null)
                {
                    if (!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Warning, nameof(ParentBLL), nameof(SaveNote), "Save missing signature task terminated", "");
                        return null;
                    }
                }
            }
            return new CommonResult<bool>() { IsSuccess = true, Data = true };
        }

        /** Save parent note
            */
        public async Task<CommonResult<bool>> SaveNote(int siteId, IList<ParentNote> notes, System.Func<int, Task<bool>> progress = null)
        {
            foreach (var note in notes)
            {
                // Notes are stored regardless of expiry; expired notes are filtered out only when
                // read through GetUnexpiredParentNotes.
                App.DB.SaveOrUpdate(note);
                if (progress != null)
                {
                    if (!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Warning, nameof(ParentBLL), nameof(SaveNote), "Save parent note task terminated", "");
                        return null;
                    }
                }
            }
            return new CommonResult<bool>() { IsSuccess = true, Data = true };
        }

        /** Get parent
            */
        public IList<ParentModel> Get(int? parentId, int?  contactId, bool? hasMissingSignature, bool? isActive = null)
        {
            var parentDAL = new ParentDAL();
            return parentDAL.GetParents(parentId, contactId, hasMissingSignature, isActive);
        }

        /** Get parent with dynamic field
            */
        public IList<ParentModel> GetWithDynamicFieldAddress(int siteId, int parentId, int? contactId, bool? isActive = null)
        {
            var parentDAL = new ParentDAL();
            // hasMissingSignature is passed as null here, so only parentId, contactId and isActive
            // narrow the rows.
            var parent = parentDAL.GetParents(parentId, contactId, null, isActive);
            var dynamics = new DynamicFieldDAL(App.DB).GetDynamicAddressByParentId(siteId, parentId);
            parent.ForEach((x) =>
            {
                foreach(var item in dynamics)
                {
                    // Only Primary entries whose EntityId is this row's ContactId become
                    // address fields.
                    if (x.ContactId == item.EntityId && item.EntityName == (int)DynamicFieldEntity.ContactAddressEntityNameType.Primary)
                    {
                        // The collection is created only on the first match, so rows with no
                        // Primary entry for their ContactId keep DynamicAddress null rather than
                        // empty.
                        if (x.DynamicAddress == null) x.DynamicAddress = new System.Collections.ObjectModel.ObservableCollection<DynamicFieldData>();
                        x.DynamicAddress.Add(item);
                    }
                }
            });

            return parent;
        }

        /** Get parent with missing signature
            */
        public IList<ParentModel> GetAllParentWithMissingSignature(int siteId)
        {
            var parentDAL = new ParentDAL();
            return parentDAL.GetParentMissingSignatures(siteId).ToList();
        }

        /** Get parent with missing signature
            */
        public ParentModel GetParentMissingSignature(int siteId, int parentId)
        {
            var parentDAL = new ParentDAL();
            // Loads every parent with a missing signature for the site and picks the one with this
            // Id; the result is null when none matches.
            return parentDAL.GetParentMissingSignatures(siteId).Where(x => x.Id == parentId).FirstOrDefault();
        }

        /** Get oscar review
            */
        public string GetOscarReview(int siteId, int parentId, int daysWithin, bool? isActive)
        {
            var siteDate = DateTimeCenter.GetSiteDate(siteId);
            var parentDAL = new ParentDAL();
            // The window is symmetric around the site date. For example, with a site date of 10
            // Jan and daysWithin of 7, review dates of 3 Jan and 17 Jan qualify, but 18 Jan does
            // not. Rows without a ReviewDate are skipped.
            var p = parentDAL.GetParents(parentId, null, null, isActive).Where(x =>
                    {
                        if (x.ReviewDate == null) return false;
                        var rDate = System.DateTime.Parse(x.ReviewDate);
                        if (siteDate <= rDate) return (rDate - siteDate).TotalDays <= daysWithin;
                        else return (siteDate - rDate).TotalDays <= daysWithin;
                    }).ToList().FirstOrDefault();
            // Returns the first qualifying review date reformatted with Constants.DateFormat, or
            // an empty string when no date falls in the window.
            return p != null ? System.DateTime.Parse(p.ReviewDate).ToString(Constants.DateFormat) : "";
        }

        /** Get parent note(s)
            */
        public IList<ParentNoteModel> GetParentNote(int siteId, int parent, int selectedContact)
        {
            // Notes are returned only when selectedContact belongs to this parent; otherwise the
            // result is an empty list, not null. Note lookup passes null for isActive.
            if (this.Get(parent, null, null, null).Any(x => x.ContactId == selectedContact))
                return this.GetUnexpiredParentNotes(siteId, parent, null);
            else return new List<ParentNoteModel>();
        }

        /** Get parent notes that have not expired yet
            */
        public IList<ParentNoteModel> GetUnexpiredParentNotes(int siteId, int parentId, bool? isActive)
        {
            var siteDate = DateTimeCenter.GetSiteDate(siteId);
            var parentDAL = new ParentDAL();
            return parentDAL.GetParentNotes(null, parentId, isActive).Where(x => {
                // The comparison is strict, so a note whose ExpiryDate equals the site date is
                // already treated as expired and left out.
                if (x.ExpiryDate > siteDate)
                {
                    return true;
                }
                return false;
            }).Select(x => new ParentNoteModel()
            {
                Id = x.Id, ParentId = x.ParentId,
                Note = x.Note,
                NoteDate = x.NoteDate,
                ExpiryDate = x.ExpiryDate
            }).ToList();
        }
    }
}
