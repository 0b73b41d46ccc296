/*
 * Pulls one data kind at a time from the server into the local database for a site. PullData saves
 * the kind's Entity row before the pull, runs the private Pull switch, and records success or
 * failure on that row afterwards. Pull picks the path, fills the default date and updated-on
 * arguments from local tables, and hands the downloaded list to a save delegate through the
 * generic Pull<T>. Any thrown exception or failed request ends as false rather than an error.
 * Kinds that GetEntityId maps to None, such as ChildNote, Media and ServerCommand, keep no Entity
 * row and skip that bookkeeping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
    /// <summary>
    /// Pulls a site's data from the server into the local database, one data kind at a time, and
    /// records each kind's state in its Entity row ("siteId_entityId").
    /// Pull paths take the site id, then either the updated-on mark ("yyyy-MM-ddTHH:mm:ss", rows
    /// updated after it) or, for attendance, staff rosters and parent notes, the date
    /// ("yyyy-MM-dd") and then the mark. The optional a, b and c replace those later arguments.
    /// </summary>
    public class DataDownload
    {
        /// <summary>
        /// DailyAttendance and DailySiteNote are not in Steps. They share the Entity row and title
        /// of Attendance and SiteNote, so their outcome overwrites those kinds' status.
        /// </summary>
        public enum DownloadType
        {
            ChildProfile,
            Contact,
            ChildContact,
            ChildMedical,
            Parent,
            ParentNote,
            ChildDoc,
            ChildContactDoc,
            Attendance,
            MissingSignature,
            Group,
            ChildGroup,
            FeederSchool,
            SiteNote,
            StaffRoster,
            DynamicField,
            ChildNote,
            Media,
            ServerCommand,
            DailySiteNote,
            DailyAttendance
        }

        /// <summary>
        /// The pulls of a site's initialisation, in order.
        /// </summary>
        public static readonly DownloadType[] Steps =
        {
            DownloadType.ChildProfile, DownloadType.Contact, DownloadType.ChildContact, DownloadType.ChildMedical,
            DownloadType.Parent, DownloadType.ParentNote, DownloadType.ChildDoc, DownloadType.ChildContactDoc,
            DownloadType.Attendance, DownloadType.MissingSignature, DownloadType.Group, DownloadType.ChildGroup,
            DownloadType.FeederSchool, DownloadType.SiteNote, DownloadType.StaffRoster, DownloadType.DynamicField,
            DownloadType.ChildNote, DownloadType.Media, DownloadType.ServerCommand
        };

        /// <summary>
        /// Shared instance. The class has no instance fields, so every call depends only on its
        /// arguments, the database and the server.
        /// </summary>
        public static DataDownload Instance { get; } = new DataDownload();

        /// <summary>
        /// Parsed once from Constants.MinimumDateString. It is the mark used where a kind pulls
        /// from the start instead of from its newest stored row.
        /// </summary>
        static readonly DateTime MinDate = DateTime.Parse(Constants.MinimumDateString);

        /// <summary>
        /// True once every data kind has been downloaded at least once for the site.
        /// </summary>
        public bool IsSiteInitialized(int siteId)
        {
            // Only rows with FlagInitialUpdated count. The status rows are fetched once and their
            // ids are kept in a list for the check below.
            var done = new EntityBLL().GetStatus(siteId).Where(x => x.FlagInitialUpdated).Select(x => x.EntityId).ToList();
            // Every EntityIDEnum value except None must appear among the flagged ids. One missing
            // or unflagged kind makes the site uninitialised.
            return Enum.GetValues(typeof(EntityIDEnum)).Cast<EntityIDEnum>().All(x => x == EntityIDEnum.None || done.Contains((int)x));
        }

        /// <summary>
        /// The Entity row of the kind's last download (null if it never ran or the kind has none).
        /// </summary>
        public EntityModel GetStatus(int siteId, DownloadType type)
        {
            // The Daily kinds read the Attendance and SiteNote rows, since GetEntityId maps them
            // there.
            return new EntityBLL().GetStatus(siteId, GetEntityId(type));
        }

        /// <summary>
        /// Maps a kind to the Entity row that tracks it. Group and ChildGroup keep separate rows,
        /// while ChildNote, Media and ServerCommand return None, which PullData and DownloadPage
        /// treat as having no row.
        /// </summary>
        public static EntityIDEnum GetEntityId(DownloadType type)
        {
            switch (type)
            {
                case DownloadType.ChildProfile: return EntityIDEnum.ChildProfile;
                case DownloadType.Contact: return EntityIDEnum.Contact;
                case DownloadType.ChildContact: return EntityIDEnum.ChildContact;
                case DownloadType.ChildMedical: return EntityIDEnum.MedicalCondition;
                case DownloadType.Parent: return EntityIDEnum.Parent;
                case DownloadType.ParentNote: return EntityIDEnum.ParentNote;
                case DownloadType.ChildDoc: return EntityIDEnum.ChildMedicalDoc;
                case DownloadType.ChildContactDoc: return EntityIDEnum.CustodyDoc;
                case DownloadType.Attendance:
                case DownloadType.DailyAttendance: return EntityIDEnum.Attendance;
                case DownloadType.MissingSignature: return EntityIDEnum.MissingSignature;
                case DownloadType.Group: return EntityIDEnum.Grouping;
                case DownloadType.ChildGroup: return EntityIDEnum.ChildGrouping;
                case DownloadType.FeederSchool: return EntityIDEnum.FeederSchool;
                case DownloadType.SiteNote:
                case DownloadType.DailySiteNote: return EntityIDEnum.SiteNote;
                case DownloadType.StaffRoster: return EntityIDEnum.StaffRoster;
                case DownloadType.DynamicField: return EntityIDEnum.DynamicField;
                default: return EntityIDEnum.None;
            }
        }

        /// <summary>
        /// Gives the title for progress text. Group and ChildGroup share one resource. Kinds with
        /// no resource, such as ChildNote or ServerCommand, fall back to the enum member name, e.g.
        /// "ServerCommand".
        /// </summary>
        public static string GetTitle(DownloadType type)
        {
            switch (type)
            {
                case DownloadType.ChildProfile: return AppResources.titleInitialization_ChildProfile;
                case DownloadType.Contact: return AppResources.titleInitialization_Contact;
                case DownloadType.ChildContact: return AppResources.titleInitialization_ChildContact;
                case DownloadType.ChildMedical: return AppResources.titleInitialization_ChildMedical;
                case DownloadType.Parent: return AppResources.titleInitialization_Parent;
                case DownloadType.ParentNote: return AppResources.titleInitialization_ParentNote;
                case DownloadType.ChildDoc: return AppResources.titleInitialization_MedicalDocument;
                case DownloadType.ChildContactDoc: return AppResources.titleInitialization_CustodyDocument;
                case DownloadType.Attendance:
                case DownloadType.DailyAttendance: return AppResources.titleInitialization_Attendance;
                case DownloadType.MissingSignature: return AppResources.titleInitialization_MissingSignature;
                case DownloadType.Group:
                case DownloadType.ChildGroup: return AppResources.titleInitialization_Group;
                case DownloadType.FeederSchool: return AppResources.titleInitialization_FeederSchool;
                case DownloadType.SiteNote:
                case DownloadType.DailySiteNote: return AppResources.titleInitialization_SiteNote;
                case DownloadType.StaffRoster: return AppResources.titleInitialization_StaffRoster;
                case DownloadType.DynamicField: return AppResources.titleInitialization_DynamicField;
                case DownloadType.Media: return AppResources.titleInitialization_Media;
                default: return type.ToString();
            }
        }

        /// <summary>
        /// Runs one pull and records its outcome. False when the request or the save failed.
        /// </summary>
        public async Task<bool> PullData(DownloadType type, int siteId, object a = null, object b = null, object c = null)
        {
            // Computed once and used both before and after the pull, so the same row is saved and
            // then updated.
            var entityId = GetEntityId(type);
            var entityBLL = new EntityBLL();
            if (entityId != EntityIDEnum.None)
            {
                // The row is created if needed and saved before the request, so a status view that
                // reads it while the pull runs finds it.
                new EntityDAL().SaveOrUpdate(entityBLL.CreateOrGetIfExisted(siteId, entityId).Entity);
            }
            bool isSuccess;
            try
            {
                // Exceptions from building the arguments, the request or the save are all caught
                // here. The Entity update below therefore runs on every path, and callers only
                // ever see true or false.
                isSuccess = await Pull(type, siteId, a, b, c);
            }
            catch (Exception e)
            {
                // Logged under the kind's name, with the exception message and stack trace.
                AppLogger.Instance.AddLog(AppLogLevel.Error, nameof(DataDownload), type.ToString(), e.Message, e.StackTrace);
                isSuccess = false;
            }
            if (entityId != EntityIDEnum.None)
            {
                // Records the outcome on the same row. For the Daily kinds this is the Attendance
                // or SiteNote row.
                entityBLL.Update(siteId, entityId, isSuccess);
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns the server's attendance list for one date using the lowest mark. It saves
        /// nothing and touches no Entity row; the caller reads the CommonResult itself.
        /// </summary>
        public Task<CommonResult<IEnumerable<AttendanceDTO>>> FetchAttendance(int siteId, string date)
        {
            return new HttpRequestClient().GetRequest<IEnumerable<AttendanceDTO>>(string.Format(Constants.PathPullAttendance, siteId, date, Mark(MinDate)));
        }

        /// <summary>
        /// Works like FetchAttendance but for staff rosters: a direct request with no local write.
        /// </summary>
        public Task<CommonResult<IEnumerable<StaffRosterDTO>>> FetchStaffRoster(int siteId, string date)
        {
            return new HttpRequestClient().GetRequest<IEnumerable<StaffRosterDTO>>(string.Format(Constants.PathPullStaffRoster, siteId, date, Mark(MinDate)));
        }

        /// <summary>
        /// Pulls today's attendances changed since the newest one stored, then clears the site's
        /// pending sync signal.
        /// </summary>
        public async Task<bool> MergeUpdatedAttendance(int siteId)
        {
            // Goes through PullData, so the Attendance row records the outcome. With no a or b,
            // the date is the site's today and the mark is the newest stored attendance.
            var isSuccess = await PullData(DownloadType.Attendance, siteId);
            if (isSuccess)
            {
                // The signal row is removed only after a successful pull, so a failed merge leaves
                // it in place.
                new BaseDAL(App.DB).Delete(new RollCallSignalSync { SiteId = siteId });
            }
            return isSuccess;
        }

        /// <summary>
        /// Formats to second precision with no fraction or zone offset. The value is written as it
        /// is, with no conversion between local time and UTC.
        /// </summary>
        static string Mark(DateTime updatedOn) => updatedOn.ToString("yyyy-MM-ddTHH:mm:ss");

        /// <summary>
        /// Uses the site date rather than the device date, formatted with Constants.DateFormat, as
        /// the date argument of the date-based paths.
        /// </summary>
        static string Today(int siteId) => DateTimeCenter.GetSiteDate(siteId).ToString(Constants.DateFormat);

        /// <summary>
        /// A null result counts as failure, the same as IsSuccess being false.
        /// </summary>
        static bool Ok(CommonResult<bool> result) => result != null && result.IsSuccess;

        /// <summary>
        /// Builds each kind's path arguments and save delegate. The site id always comes first, and
        /// the caller's a, b and c fill the later slots in order. So for date kinds a replaces the
        /// date and b the mark; for the other kinds a replaces the mark. Defaults are computed
        /// before the request is sent.
        /// </summary>
        async Task<bool> Pull(DownloadType type, int siteId, object a, object b, object c)
        {
            switch (type)
            {
                case DownloadType.ChildProfile:
                    // The mark is the newest stored child profile, so only profiles changed since
                    // then come down.
                    return await Pull<ChildDTO>(Constants.PathPullChildProfile, async l => Ok(await new ChildBLL().Save(siteId, l.Select(x => x.GetChild(siteId)).ToList())),
                        siteId, a ?? Mark(new ChildDAL(App.DB).GetChildProfileMaxUpdatedOn(siteId)), b, c);
                case DownloadType.Contact:
                    // Contact always starts from MinDate, so each pull fetches the full list.
                    return await Pull<ContactDTO>(Constants.PathPullContact, async l => Ok(await new ContactBLL().Save(siteId, l.Select(x => x.GetContact(siteId)).ToList())),
                        siteId, a ?? Mark(MinDate), b, c);
                case DownloadType.ChildContact:
                    return await Pull<ChildContactDTO>(Constants.PathPullChildContact, async l => Ok(await new ChildBLL().SaveChildContacts(siteId, l.Select(x => x.GetChildContact(siteId)).ToList())),
                        siteId, a ?? Mark(new ChildDAL(App.DB).GetChildContactMaxUpdatedOn(siteId)), b, c);
                case DownloadType.ChildMedical:
                    return await Pull<ChildMedicalDTO>(Constants.PathPullMedical, async l => Ok(await new ChildBLL().SaveMedicalCondition(siteId, l.Select(x => x.GetChildMedical(siteId)).ToList())),
                        siteId, a ?? Mark(new ChildDAL(App.DB).GetChildMedicalMaxUpdatedOn(siteId)), b, c);
                case DownloadType.Parent:
                    // Parent DTOs go to ParentBLL as they are, with no per-row conversion.
                    return await Pull<ParentDTO>(Constants.PathPullParent, async l => Ok(await new ParentBLL().Save(siteId, l)),
                        siteId, a ?? Mark(MinDate), b, c);
                case DownloadType.ParentNote:
                    // ParentNote uses the site's today and MinDate, so the whole day's notes come
                    // down each time.
                    return await Pull<ParentNoteDTO>(Constants.PathPullParentNote, async l => Ok(await new ParentBLL().SaveNote(siteId, l.Select(x => x.GetParentNote(siteId)).ToList())),
                        siteId, a ?? Today(siteId), b ?? Mark(MinDate), c);
                case DownloadType.ChildDoc:
                    return await Pull<ChildDocDTO>(Constants.PathPullChildDoc, async l => Ok(await new ChildBLL().SaveMedicalDoc(siteId, l.Select(x => x.GetChildDoc(siteId)).ToList())),
                        siteId, a ?? Mark(new ChildDAL(App.DB).GetChildMedicalDocMaxUpdatedOn(siteId)), b, c);
                case DownloadType.ChildContactDoc:
                    return await Pull<ChildContactDocDTO>(Constants.PathPullChildContactDoc, async l => Ok(await new ChildBLL().SaveCustodyDoc(siteId, l.Select(x => x.GetChildContactDoc(siteId)).ToList())),
                        siteId, a ?? Mark(MinDate), b, c);
                case DownloadType.Attendance:
                case DownloadType.DailyAttendance:
                    // Attendance merges the changes since the newest stored row; DailyAttendance
                    // pulls the whole day again. A row with a roll call still to upload keeps the
                    // device's state.
                    var since = type == DownloadType.Attendance ? new AttendanceDAL().GetMaxUpdatedOn(siteId) : MinDate;
                    return await Pull<AttendanceDTO>(Constants.PathPullAttendance, async l =>
                    {
                        var unsent = new AttendanceBLL().GetRollCallList().Select(x => x.AttendanceId).ToList();
                        var saved = Ok(await new AttendanceBLL().Save(siteId, l.Where(x => !unsent.Contains(x.AttendanceId)).Select(x => x.GetAttendance(siteId)).ToList()));
                        // Set whether or not the save succeeded.
                        DataManager.IsAttendanceDirty = true;
                        return saved;
                    }, siteId, a ?? Today(siteId), b ?? Mark(since), c);
                case DownloadType.MissingSignature:
                    // No defaults here: unless the caller passes a, b or c, the path is formatted
                    // with the site id alone.
                    return await Pull<MissingSignatureAttendanceDTO>(Constants.PathPullMissingSignature, async l =>
                    {
                        // The pull returns the whole list, so it replaces the stored one.
                        App.DB.DeleteAll(siteId, nameof(MissingSignatureAttendance));
                        return Ok(await new ParentBLL().SaveMissingSignature(siteId, l.Select(x => x.GetMissingSignatureAttendance(siteId)).ToList()));
                    }, siteId, a, b, c);
                case DownloadType.Group:
                    // Groups are saved without the site id. The mark is the site's newest stored
                    // grouping.
                    return await Pull<OrgGroupDTO>(Constants.PathPullGrouping, async l => Ok(await new FilterBLL().SaveGroup(l.Select(x => x.GetOrgGroup()).ToList())),
                        siteId, a ?? Mark(new FilterDAL().GetGroupingMaxUpdatedOn(siteId)), b, c);
                case DownloadType.ChildGroup:
                    return await Pull<ChildOrgGroupDTO>(Constants.PathPullChildGrouping, async l => Ok(await new FilterBLL().SaveChildGroup(l.Select(x => x.GetChildOrgGroup()).ToList())),
                        siteId, a ?? Mark(new FilterDAL().GetChildGroupingMaxUpdatedOn(siteId)), b, c);
                case DownloadType.FeederSchool:
                    // Like MissingSignature, there are no default arguments, so only the site id
                    // fills the path.
                    return await Pull<FeederSchoolDTO>(Constants.PathPullFeederSchool, async l => Ok(await new SchoolBLL().Save(siteId, l.Select(x => x.GetFeederSchool()).ToList())),
                        siteId, a, b, c);
                case DownloadType.SiteNote:
                case DownloadType.DailySiteNote:
                    // DailySiteNote takes the same path, mark and save as SiteNote. Only a
                    // caller's a makes them differ.
                    return await Pull<SiteNoteDTO>(Constants.PathPullSiteNotes, async l => Ok(await new SiteBLL().SaveSiteNote(siteId, l.Select(x => x.GetSiteNote()).ToList())),
                        siteId, a ?? Mark(new SiteDAL(App.DB).GetSiteNoteMaxUpdatedOn(siteId)), b, c);
                case DownloadType.StaffRoster:
                    // One StaffDAL serves both the mark default and the save delegate.
                    var staffDAL = new StaffDAL(App.DB);
                    return await Pull<StaffRosterDTO>(Constants.PathPullStaffRoster, l =>
                    {
                        // Local rosters are read once per pull and compared against each DTO.
                        var local = staffDAL.GetRostersDB(siteId);
                        // GetUpdatedRosterDB can yield several roster rows for one DTO, or none.
                        // Each row is saved on its own.
                        foreach (var roster in l.SelectMany(x => x.GetUpdatedRosterDB(local)))
                        {
                            staffDAL.SaveOrUpdate(roster);
                        }
                        new StaffBLL().SetRosterDirty(true);
                        // No save result is checked, so this returns true whenever the loop
                        // finishes without throwing.
                        return Task.FromResult(true);
                    }, siteId, a ?? Today(siteId), b ?? Mark(staffDAL.GetStaffProfileMaxUpdatedOn(siteId)), c);
                case DownloadType.DynamicField:
                    return await Pull<DynamicFieldDTO>(Constants.PathPullDynamicField, async l => Ok(await new DynamicFieldBLL().Save(siteId, l.Select(x => x.GetDynamicFieldData()).ToList())),
                        siteId, a ?? Mark(new DynamicFieldDAL(App.DB).GetMaxUpdatedOn(siteId)), b, c);
                case DownloadType.ChildNote:
                    // Each note is written straight to App.DB. As with StaffRoster, the result is
                    // true unless a write throws.
                    return await Pull<ChildNoteDTO>(Constants.PathPullChildNote, l =>
                    {
                        foreach (var note in l)
                        {
                            App.DB.SaveOrUpdate(note.GetChildNote());
                        }
                        return Task.FromResult(true);
                    }, siteId, a ?? Mark(MinDate), b, c);
                case DownloadType.ServerCommand:
                    // The argument after the site id defaults to the current user's id, or 0 when
                    // CurrentUser is null. The commands are handed to ServerCommandBLL.ProcessNew,
                    // and the result is true unless that throws.
                    return await Pull<ServerCommandDTO>(Constants.PathPullServerCommand, l =>
                    {
                        new ServerCommandBLL().ProcessNew(l.Select(x => x.GetCommand()).ToList());
                        return Task.FromResult(true);
                    }, siteId, a ?? (App.CurrentUser?.Id ?? 0), b, c);
                case DownloadType.Media:
                    // Downloads the media files that the saves above queued.
                    var queue = new MediaQueueBLL();
                    // Uses no server path of its own. The site's queued items are handed to
                    // SaveRemoteImages, and the result is true unless that throws.
                    await queue.SaveRemoteImages(siteId, queue.Get(siteId));
                    return true;
                default:
                    // Every enum member has a case above, so only a value outside the enum lands
                    // here.
                    return false;
            }
        }

        /// <summary>
        /// Formats the path with args in order, so {0} is the site id and {1} and {2} are the
        /// defaults or the caller's values. A failed request returns false without calling save. A
        /// successful request with null Data still calls save, with an empty list.
        /// </summary>
        async Task<bool> Pull<T>(string path, Func<IList<T>, Task<bool>> save, params object[] args)
        {
            var result = await new HttpRequestClient().GetRequest<List<T>>(string.Format(path, args));
            if (!result.IsSuccess)
            {
                return false;
            }
            return await save(result.Data ?? new List<T>());
        }
    }
}
