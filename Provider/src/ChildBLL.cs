/*
 * Child, contact, medical and document records are written to App.DB one at a time, all stamped
 * with the given site id, and then read back and combined in memory for the screens. Each Save
 * method takes an optional progress callback that gets 1 after every item; a false reply stops the
 * loop and returns null, and the rows saved before that stay stored. Photos and documents missing
 * from local MediaStorage are downloaded through HttpUtil when isAllowMediaDownload is set, and
 * are otherwise handed to MediaQueueBLL with the site id and file name. Read methods create a
 * fresh DAL over App.DB on each call, then filter, join or flag the model lists they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
    /// <summary>
    /// Child data is stored offline here. Photos and documents are downloaded, or queued for later
    /// download when media download is turned off.
    /// </summary>
    public class ChildBLL : BaseBLL
    {
        
        /// <summary>
        /// Chosen once at construction and read by Save, SaveCustodyDoc and SaveMedicalDoc. When
        /// false, no HTTP request is made and every missing file is queued instead.
        /// </summary>
        bool isAllowMediaDownload = true;
        /// <summary>
        /// Keeps the default of true, so missing media is fetched during the save.
        /// </summary>
        public ChildBLL()
            : base()
        {
        }
        /// <summary>
        /// Passing false makes each save queue missing files for later rather than waiting on
        /// downloads.
        /// </summary>
        public ChildBLL(bool allowMediaDownload)
            : base()
        {
            isAllowMediaDownload = allowMediaDownload;
        }
        /// <summary>
        /// Downloads each missing profile photo before saving the child, so PhotoName can be
        /// cleared first when the server has no file.
        /// </summary>
        public async Task<CommonResult<bool>> Save(int siteId, IList<Child> children, Func<int, Task<bool>> progress = null)
        {
            MediaStorage.Type folderType = MediaStorage.Type.ChildProfile;
            CommonResult<bool> result = new CommonResult<bool>() { IsSuccess = true, Data = true };
            // One storage instance for the ChildProfile folder serves the whole list. IsFileExist
            // and SaveFile both act on that folder.
            MediaStorage storage = MediaStorage.GetInstance(folderType);
            foreach (var i in children)
            {
                // A new queue object is made for every child, whether or not anything ends up
                // being queued.
                MediaQueueBLL queueBLL = new MediaQueueBLL();
                // A child with a null PhotoName skips all media work but is still saved and still
                // counted in progress.
                if (i.PhotoName != null && !storage.IsFileExist(i.PhotoName))
                {
                    if (isAllowMediaDownload)
                    {
                        // Any status other than NotFound is treated as downloadable, including
                        // other error statuses.
                        var responseFile = await HttpUtil.GetRemoteFile(string.Format(Constants.MediaRoot, i.PhotoName));
                        if (responseFile.StatusCode != System.Net.HttpStatusCode.NotFound)
                        {
                            // The response body is written under the child's PhotoName. The name
                            // SaveFile returns is used here only to decide whether the write
                            // failed.
                            var responseSaveFile = await storage.SaveFile(responseFile.Data, i.PhotoName);
                            // An empty result from SaveFile is taken as a failed write, and the
                            // file is queued for a retry.
                            if (string.IsNullOrEmpty(responseSaveFile) && !string.IsNullOrEmpty(i.PhotoName))
                            {
                                // The failure is logged with the child id before the file is
                                // queued, so the log shows which child's photo is pending.
                                AppLogger.Instance.AddLog(AppLogLevel.Information, 
                                    "ChildBLL",
                                    "Save",
                                    "Child profile image not created for child id = " + i.Id.ToString(),
                                    "");

                                // The queue entry holds the site and file name, and PhotoName is
                                // left as it was, so the saved child still points at the file that
                                // is waiting.
                                queueBLL.SaveData(folderType, new MediaQueueData()
                                {
                                    SiteId = siteId,
                                    FileName = i.PhotoName
                                });
                            }
                        }else if (responseFile.StatusCode == System.Net.HttpStatusCode.NotFound)
                        {
                            // A 404 clears PhotoName, so the saved child has no photo and later
                            // runs do not try to fetch it again.
                            i.PhotoName = null;
                        }
                    }
                    else
                    {
                        // Media download is off here, so the file is queued without a request and
                        // PhotoName is kept.
                        queueBLL.SaveData(folderType, new MediaQueueData()
                        {
                            SiteId = siteId,
                            FileName = i.PhotoName
                        });
                    }
                    
                }
                // SiteId is set after media handling and right before the save, so the stored row
                // carries the caller's siteId whatever it held before.
                i.SiteId = siteId;
                App.DB.SaveOrUpdate(i);
                if (progress != null)
                {
                    // Progress advances by one per child, whichever media branch ran.
                    if (!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "ChildBLL", "Save", "Child profile task terminated","");
                        // Returning here skips the IsChildDirty flag, so an interrupted save does
                        // not mark child data as changed.
                        return null;
                    }
                }
            }
            // Set only when every child was saved. An early stop returns before this line.
            DataManager.IsChildDirty = true;
            return result;
        }

        /// <summary>
        /// There is no media step here. An empty list falls straight through to a successful
        /// result.
        /// </summary>
        public async Task<CommonResult<bool>> SaveChildContacts(int siteId, IList<ChildContact> childContactList, Func<int, Task<bool>> progress = null)
        {
            foreach (var i in childContactList)
            {
                i.SiteId = siteId;
                App.DB.SaveOrUpdate(i);

                if (progress != null)
                {
                    if (!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "ChildBLL", "ChildContact", "Save Child Contact task terminated","");
                        return null;
                    }
                }
            }
            // Reached only when every contact was saved. The result is built here rather than
            // before the loop.
            return new CommonResult<bool>() { IsSuccess = true, Data = true };
        }

        /// <summary>
        /// Same loop as SaveChildContacts, applied to medical rows.
        /// </summary>
        public async Task<CommonResult<bool>> SaveMedicalCondition(int siteId, IList<ChildMedical> medicalList, Func<int, Task<bool>> progress = null)
        {
            foreach (var i in medicalList)
            {
                i.SiteId = siteId;
                App.DB.SaveOrUpdate(i);

                if (progress != null)
                {
                    if (!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "ChildBLL", "SaveMedicalCondition", "Save medical condition task terminated","");
                        return null;
                    }
                }
            }
            return new CommonResult<bool>() { IsSuccess = true, Data = true };
        }

        /// <summary>
        /// Documents with a null FileName are neither downloaded nor saved, but they still advance
        /// the progress count.
        /// </summary>
        public async Task<CommonResult<bool>> SaveCustodyDoc(int siteId, IList<ChildContactDoc> custodyDocs, Func<int, Task<bool>> progress = null)
        {
            MediaStorage.Type folderType = MediaStorage.Type.ChildContactDoc;
            CommonResult<bool> result = new CommonResult<bool>() { IsSuccess = true, Data = true };
            // Storage is bound to the ChildContactDoc folder, which is separate from the profile
            // photo folder.
            MediaStorage storage = MediaStorage.GetInstance(folderType);
            foreach (var doc in custodyDocs)
            {
                // The null check leaves out both the download and the row save. An empty FileName
                // gets past it: for example "" passes here, fails the IsNullOrEmpty test below,
                // and the document row is still saved with no file work.
                if (doc.FileName != null)
                {
                    MediaQueueBLL queueBLL = new MediaQueueBLL();
                    if (!storage.IsFileExist(doc.FileName) && !string.IsNullOrEmpty(doc.FileName))
                    {
                        if (isAllowMediaDownload)
                        {
                            // A NotFound response is skipped without being queued or cleared, and
                            // the document row is still saved.
                            var responseFile = await HttpUtil.GetRemoteFile(string.Format(Constants.MediaCustodyRoot, doc.FileName));
                            if (responseFile.StatusCode != System.Net.HttpStatusCode.NotFound) {
                                var responseSaveFile = await storage.SaveFile(responseFile.Data, doc.FileName);
                                // An empty result from SaveFile is taken as a failed write, and
                                // the file is queued for a retry.
                                if (string.IsNullOrEmpty(responseSaveFile))
                                {
                                    queueBLL.SaveData(folderType, new MediaQueueData()
                                    {
                                        SiteId = siteId,
                                        FileName = doc.FileName
                                    });
                                }
                            }
                        }
                        else
                        {
                            // Downloads are off, so the document is queued straight away.
                            queueBLL.SaveData(folderType, new MediaQueueData()
                            {
                                SiteId = siteId,
                                FileName = doc.FileName
                            });
                        }
                    }
                    // SiteId is set inside the null check, so documents with a null FileName are
                    // neither stamped nor stored.
                    doc.SiteId = siteId;
                    App.DB.SaveOrUpdate(doc);
                }

                // Progress runs outside the null check, which keeps the count equal to the number
                // of documents passed in.
                if (progress != null)
                {
                    if (!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "ChildBLL", "SaveCustodyDoc", "Save custody document task terminated","");
                        return null;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as SaveCustodyDoc, but with the medical folder and URL root. Stopping early
        /// here writes no log entry.
        /// </summary>
        public async Task<CommonResult<bool>> SaveMedicalDoc(int siteId, IList<ChildDoc> medicalDocs, Func<int, Task<bool>> progress = null)
        {
            MediaStorage.Type folderType = MediaStorage.Type.ChildDoc;
            CommonResult<bool> result = new CommonResult<bool>() { IsSuccess = true, Data = true };
            // Uses the ChildDoc folder. The files are fetched from the MediaChildMedicalRoot URL
            // rather than the custody one.
            MediaStorage storage = MediaStorage.GetInstance(folderType);
            foreach (var doc in medicalDocs)
            {
                if (doc.FileName != null)
                {
                    MediaQueueBLL queueBLL = new MediaQueueBLL();
                    if (!storage.IsFileExist(doc.FileName) && !string.IsNullOrEmpty(doc.FileName))
                    {
                        if (isAllowMediaDownload)
                        {
                            var responseFile = await HttpUtil.GetRemoteFile(string.Format(Constants.MediaChildMedicalRoot, doc.FileName));
                            // As with custody documents, a 404 leaves the file neither queued nor
                            // cleared, and the row is still saved below.
                            if (responseFile.StatusCode != System.Net.HttpStatusCode.NotFound) {
                                var responseSaveFile = await storage.SaveFile(responseFile.Data, doc.FileName);
                                if (string.IsNullOrEmpty(responseSaveFile) && !string.IsNullOrEmpty(doc.FileName))
                                {
                                    queueBLL.SaveData(folderType, new MediaQueueData()
                                    {
                                        SiteId = siteId,
                                        FileName = doc.FileName
                                    });
                                }
                            }

                        }
                        else
                        {
                            queueBLL.SaveData(folderType, new MediaQueueData()
                            {
                                SiteId = siteId,
                                FileName = doc.FileName
                            });
                        }

                    }
                    doc.SiteId = siteId;
                    App.DB.SaveOrUpdate(doc);
                }

                if (progress != null)
                {
                    if (!await progress(1))
                    {
                        // Returns null with no log entry. Rows saved before this point stay
                        // stored.
                        return null;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads every child and filters in memory, and returns null when the id is not found.
        /// </summary>
        public ChildModel Get(int childId, bool? isActive = null)
        {
            // Uses the unfiltered list, so a child that GetAll's Filter step would hide can still
            // be found by id here.
            return GetAllWithNoFilter(isActive).Where(x => x.Id == childId).FirstOrDefault();
        }

        public IList<ChildModel> GetAll(bool? isActive = null)
        {
            // The Filter extension is applied on top of the DAL result, after the isActive choice
            // has been made in the DAL query.
            return GetAllWithNoFilter(isActive).Filter();
        }

        public IList<ChildModel> GetAllWithNoFilter(bool? isActive = null)
        {
            // A new ChildDAL is built over the shared App.DB on every call. Nothing is cached
            // between calls.
            ChildDAL childDAL = new ChildDAL(App.DB);
            return childDAL.GetChildList(isActive);
        }

        /// <summary>
        /// Inner join: only children that have a contact row for contactId at the current site are
        /// kept.
        /// </summary>
        public IList<ChildModel> GetByContact(IList<ChildModel> children, int contactId, bool? isActive = null) {
            ChildDAL childDAL = new ChildDAL(App.DB);
            var childrenContact = childDAL.GetChildrenByContact(contactId, isActive);

            // The join matches each child's Id with the Id of the DAL rows. A child that matches
            // several rows appears once per match, and the site test then uses
            // Settings.CurrentSiteId rather than a parameter.
            return children.Join(childrenContact, child => child.Id, cc => cc.Id, (child, cc) => new
            {
                cc,
                child
            }).Where(a => a.cc.SiteId == Settings.CurrentSiteId)
            .Select(a => a.child)
            .ToList();
        }

        public IList<ChildModel> GetByParent(IList<ChildModel> children, int parentId)
        {
            // Returns a new list. The children passed in are not changed.
            return children.Where(x => x.ParentId == parentId).ToList();
        }

        public IList<ContactModel> GetUnauthorizedType(int siteId, bool? isActive) 
        {
            ContactDAL contactDAL = new ContactDAL(App.DB);
            // Contacts come from the DAL already limited by siteId and isActive.
            // SetHasUnauthorized relies on their ChildId values.
            return contactDAL.GetAllUnauthorizedContacts(siteId, isActive);
        }

        public IList<ContactModel> GetContactByChildId(int siteId, int childId, bool? isActive = null)
        {
            ContactDAL contactDAL = new ContactDAL(App.DB);
            // The single child id is wrapped in a list because the DAL query takes a list of
            // children.
            var childList = new List<int> { childId };
            var contactList = contactDAL.GetAllContactByChildren(childList, null, null, isActive);

            DynamicFieldDAL dynamicFieldDAL = new DynamicFieldDAL(App.DB);
            // The dynamic address fields are loaded once for this child and site, then matched to
            // contacts in memory below.
            var dynamics = dynamicFieldDAL.GetDynamicAddressByChildId(siteId, childId);

            // Every contact is compared with every dynamic field. A field is attached only when
            // its EntityId equals the contact's Id and its EntityName equals the entity code
            // DynamicFieldEntity.Get gives for the contact's Type. This keeps a contact from
            // taking fields that share its Id but belong to another entity kind.
            contactList.ForEach(contact =>
            {
                foreach (var dynamic in dynamics)
                {
                    if (contact.Id == dynamic.EntityId && dynamic.EntityName == (int)DynamicFieldEntity.Get(contact.Type))
                    {
                        // The collection is created only on the first match, so a contact with no
                        // matching fields keeps the DynamicAddress value it already had.
                        if (contact.DynamicAddress == null)
                            contact.DynamicAddress = new System.Collections.ObjectModel.ObservableCollection<DynamicFieldData>();

                        contact.DynamicAddress.Add(dynamic);
                    }
                }
            });

            return contactList;
        }

        public IList<ContactModel> GetContactByType(IList<ContactModel> model, string contactType)
        {
            // Any type other than NonAuthorisedPickup is matched by exact string equality on
            // ContactType.
            if (contactType != ContactType.NonAuthorisedPickup)
            {
                return model.Where(contact => contact.ContactType == contactType).ToList();
            }
            else
            {
                // Keeps contacts whose CanPickup is set to false; a null value is left out.
                return model.Where(x => x.CanPickup.HasValue ? !x.CanPickup.Value : false).ToList();
            }
        }

        public IList<ChildMedicalModel> GetMedicals(int childId, bool? isActive = null)
        {
            ChildDAL childDAL = new ChildDAL(App.DB);
            return childDAL.GetAllMedical(childId, isActive);
        }

        public ParentModel GetParent(int? id, int? contactId, bool? hasMissingSignature, bool? isActive)
        {
            ChildDAL childDAL = new ChildDAL(App.DB);
            // Only the first parent the DAL returns is used. When none matches the filters, the
            // result is null.
            return childDAL.GetParents(id, contactId, hasMissingSignature, isActive).FirstOrDefault();
        }

        public IList<ChildDocModel> GetMedicalDocuments(int childId, bool? isActive = null)
        {
            ChildDAL childDAL = new ChildDAL(App.DB);
            return childDAL.GetMedicalDocuments(childId, isActive);
        }

        public IList<ChildContactDocModel> GetCustodyDocuments(int childId, int contactId, bool? isActive = null)
        {
            ChildDAL childDAL = new ChildDAL(App.DB);
            return childDAL.GetCustodyDocument(childId, contactId, isActive);
        }

        public IList<ChildContactDocModel> GetCustodyDocuments(int childId, bool? isActive = null)
        {
            ChildDAL childDAL = new ChildDAL(App.DB);
            return childDAL.GetCustodyDocument(childId, isActive);
        }

        /// <summary>
        /// The result is never null. When there are no active documents, an empty list is returned.
        /// </summary>
        public IList<ChildContactDocModel> GetCustodyDocuments(int childId, int contactId)
        {
            // A second ChildBLL is made just to read documents. Its media download setting plays
            // no part here.
            ChildBLL childBLL = new ChildBLL();
            // Passing true limits the result to active custody documents for this child and
            // contact.
            var custodyDocs = childBLL.GetCustodyDocuments(childId, contactId, true);
            if (custodyDocs.Count > 0)
            {
                return custodyDocs;
            }
            else
            {
                return new List<ChildContactDocModel>();
            }
        }

        /// <summary>
        /// Inner join: children with no matching parent are dropped, and each Parent property is
        /// set on the child object passed in.
        /// </summary>
        public IList<ChildModel> AppendParent(IList<ChildModel> children, bool? isActive = null)
        {
            ParentDAL parentDAL = new ParentDAL();
            IList<ParentModel> parents = parentDAL.GetParents(isActive: isActive);
            // Inner join of ParentId with parent Id. The selector sets Parent on the caller's own
            // child objects, so they are changed even though a new list is returned. A parent
            // repeated in the DAL result would add the child twice.
            return children.Join(parents, c => c.ParentId, p => p.Id, (c, p) => {
                c.Parent = p;
                return c;
            }).ToList();
        }

        /// <summary>
        /// Saves the child links before the contact itself.
        /// </summary>
        public void InsertContact(ContactDTO contactDTO)
        {
            foreach (var childrenContact in contactDTO.Children)
            {
                // Each child link is turned into a ChildContact row and saved on its own before
                // the contact row that follows.
                App.DB.SaveOrUpdate(childrenContact.GetChildContact());
            }
            App.DB.SaveOrUpdate(contactDTO.GetContact());
        }

        /// <summary>
        /// A child is flagged when any unauthorized contact at the site refers to its id.
        /// </summary>
        public void SetHasUnauthorized(IList<ChildModel> children, int siteId, bool? isActive)
        {
            // Grouping by ChildId and keeping the keys gives each child id once, however many
            // unauthorized contacts point to it.
            var listHasUnauthorized = GetUnauthorizedType(siteId, isActive).GroupBy(x => x.ChildId).Select(x => x.Key).ToList();
            foreach (var child in children)
            {
                // Every child is assigned a value, so a flag set to true on an earlier run returns
                // to false when no unauthorized contact matches now.
                child.HasUnauthorized = listHasUnauthorized.Contains(child.Id);
            }
        }

        public void SetHasMedical(IList<ChildModel> children, bool? isActive)
        {
            ChildDAL childDAL = new ChildDAL(App.DB);
            // All medical rows are loaded once, with no child filter, and then matched to each
            // child in memory.
            var medicals = childDAL.GetAllMedical(isActive: isActive);
            foreach (ChildModel child in children)
            {
                // Matches medical records on both ChildId and SiteId, so records from another site
                // are not counted.
                IEnumerable<ChildMedicalModel> childMedicals = medicals.Where(x => x.ChildId == child.Id && x.SiteId == child.SiteId);
                // childMedicals is a deferred query, so it is run twice: once for Count and once
                // for the names. For example, two rows named Asthma and Nuts give HasMedical true
                // and Medical "Asthma,Nuts".
                child.HasMedical = childMedicals.Count() > 0;
                // The medical names are joined with commas and no spaces. A child with no records
                // gets an empty string.
                child.Medical = string.Join(",", childMedicals.Select(x => x.Name).ToList());
            }
        }
    }
}
