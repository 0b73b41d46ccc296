/*
 * Business logic for attendance and roll-call records. It wraps an AttendanceDAL for site-scoped
 * queries and deletions, writes some records straight through App.DB, and posts attendance notes
 * to a remote HTTP service. Saving reports progress per record through an optional callback that
 * can stop the loop. Signing a missing signature saves a roll call, removes the pending record,
 * then triggers data submission. Sending a note uploads it and, on success, merges updated
 * attendance back for the current site.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
    public class AttendanceBLL : BaseBLL
    {
        /// <summary>
        /// Used by every query and delete here; it is built once in the constructor, so each
        /// AttendanceBLL owns its own data-access object.
        /// </summary>
        AttendanceDAL attendanceDAL;

        public AttendanceBLL()
        {
            attendanceDAL = new AttendanceDAL();
        }

        /// <summary>
        /// At or above SignIn, but neither SignInDone nor SignOutDone.
        /// </summary>
        public bool IsSignIn(int rollCallStatus)
        {
            if (rollCallStatus >= (int)RollCallType.SignIn && rollCallStatus != (int)RollCallType.SignInDone && rollCallStatus != (int)RollCallType.SignOutDone)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for status values strictly greater than SignOutDone; SignOutDone itself and
        /// anything below it return false.
        /// </summary>
        public bool IsSignOut(int rollCallStatus)
        {
            if (rollCallStatus > (int)RollCallType.SignOutDone)
            {
                return true;
            }
            return false;
        }

        public void DeletePastData(int siteId)
        {
            // A non-positive site id does nothing; otherwise the site's current date, not the
            // device date, is handed to the DAL delete.
            if (siteId > 0)
            {
                DateTime siteDate = DateTimeCenter.GetSiteDate(siteId);
                attendanceDAL.Delete(siteId, siteDate);
            }
        }

        public void DeleteAll(int siteId)
        {
            attendanceDAL.DeleteAll(siteId);
        }

        public void DeleteAllInactiveRollCall()
        {
            attendanceDAL.DeleteAllRollCall(false);
        }

        public void DeativeRollCalls(IList<RollCallTransaction> rollCallList)
        {
            // Each roll call is flagged inactive and saved on its own, so a failure part way
            // leaves earlier items already updated.
            foreach (RollCallTransaction item in rollCallList)
            {
                item.IsActive = false;
                attendanceDAL.SaveOrUpdate(item);
            }
        }

        /// <summary>
        /// Stamps each record with siteId and saves it, calling progress with 1 after every item.
        /// If progress returns false, it logs and returns null, leaving items already processed
        /// saved, including the current one. With no callback or an empty list it returns success
        /// with Data true.
        /// </summary>
        public async Task<CommonResult<bool>> Save(int siteId, IList<Attendance> attendances, Func<int, Task<bool>> progress = null)
        {
            CommonResult<bool> result = new CommonResult<bool>() { IsSuccess = true, Data = true };
            foreach (Attendance item in attendances)
            {
                item.SiteId = siteId;
                App.DB.SaveOrUpdate(item);
                if (progress != null)
                {
                    if (!await progress(1))
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "ChildBLL", "Save", "Terminate from moving data to attendance table","");
                        return null;
                    }
                }
            }
            return result;
        }

        public string GetNewChildFlagImage(List<AttendanceModel> attendanceList)
        {
            // Only the first record's DayIndex is used; a null list gives null and an empty list
            // the default, and either fails the range check and yields an empty string. Example:
            // DayIndex 3 with NewChildFlagDays of at least 3 gives "num_3.png".
            int? daysBetween = attendanceList?.Select(x => x.DayIndex).FirstOrDefault();
            if (daysBetween > 0 && daysBetween <= Constants.NewChildFlagDays)
                return "num_" + daysBetween + ".png";

            return string.Empty;
        }

        public IList<AttendanceModel> Get(int siteId, DateTime selectedDate, bool? isActive = null)
        {
            return attendanceDAL.Get(siteId, selectedDate, isActive);
        }

        public IList<AttendanceModel> GetMissingSignatureAttendance(int siteId, int parentId)
        {
            return attendanceDAL.GetMissingSignatureAttendances(siteId, parentId).AppendChild();
        }

        public async Task SignForMissingSignature(IList<AttendanceModel> attendances, SignatureModel signatureModel)
        {
            foreach (AttendanceModel item in attendances)
            {
                // The pending entry is removed and submission checked only when the save reports a
                // positive count; one more check runs after the loop, even for an empty list.
                if (await App.DB.SaveRollCall(string.Empty, (int)RollCallType.MissingSignature, item, signatureModel) > 0)
                {
                    attendanceDAL.DeleteMissingSignature(item.GetAttendance());
                    await DataSubmission.Instance.Check(DataSubmission.Action.INSERT);
                }
            }
            await DataSubmission.Instance.Check(DataSubmission.Action.INSERT);
        }

        public IList<RollCallTransaction> GetRollCallList()
        {
            return attendanceDAL.GetRollCall();
        }

        public IList<GroupViewModel<ProgramModel>> GetChildSessionSummary(IList<ProgramModel> programs, IList<AttendanceModel> attendances)
        {
            ProgramBLL programBLL = new ProgramBLL();

            var dataItems = new System.Collections.ObjectModel.ObservableCollection<GroupViewModel<ProgramModel>>();

            // populate models with data models
            foreach (var program in programs)
            {
                var programData = new GroupViewModel<ProgramModel>()
                {
                    LongName = program.Name,
                    Data = program,
                };

                // Each session summary sees only the attendances that ProgramBLL matches to that
                // session.
                foreach (SessionModel session in program.Sessions)
                {
                    IList<AttendanceModel> filteredAttendances = programBLL.SelectAttendanceFromSession(session, attendances);
                    programData.Add(new ChildSessionSummaryViewModel(session, filteredAttendances));
                }

                dataItems.Add(programData);
            }

            return dataItems;
        }

        public async Task<CommonResult<IList<AttendanceNoteResponseDTO>>> GetAttendanceForNoteRequest(int siteId, DateTime startDate, DateTime endDate, IList<ChildModel> childModels, string[] programCategoryCodes, string[] days)
        {
            // Dates are cut to midnight and children are sent by Id only; display names are filled
            // back in locally from childModels.
            var jsonContent = JsonConvert.SerializeObject(new AttendanceNoteRequestDTO
            {
                SiteId = siteId,
                StartDate = startDate.Date,
                EndDate = endDate.Date,
                ChildIds = childModels.Select(x => x.Id).ToArray(),
                ProgramCategoryCodes = programCategoryCodes,
                Days = days
            });

            var result = await new HttpRequestClient().PostJsonRequest<IList<AttendanceNoteResponseDTO>>(Constants.PathPullAttendanceNoteRequestList, jsonContent);
            var data = result.IsSuccess
                ? result.Data.Select(x =>
                {
                    // Every ChildId in the response must match a child in childModels, because
                    // First throws when nothing matches. On failure Data becomes null.
                    x.ChildName = childModels.Where(y => y.Id == x.ChildId).First().DisplayName;
                    return x;
                }).ToList()
                : null;

            result.Data = data;
            return result;
        }

        public async Task<CommonResult<string>> SendAttendanceForNote(int[] ids, string description, bool isMarkedAbsent, bool isOverwritten)
        {
            string jsonContent = JsonConvert.SerializeObject(new AttendanceNoteSaveDTO
            {
                Ids = ids,
                IsOverwitten = isOverwritten,
                IsMarkedAbsent = isMarkedAbsent,
                Description = description
            });

            CommonResult<string> result = await new HttpRequestClient().PostJsonRequest<string>(Constants.PathUploadAttendanceNote, jsonContent);

            // If the merge fails, IsSuccess stays as the upload returned it and only ErrorMessage
            // is set, so callers need to check both.
            if (result.IsSuccess) // flush download data
            {
                bool success = await DataDownload.Instance.MergeUpdatedAttendance(Settings.CurrentSiteId);
                result.ErrorMessage = success ? null : AppResources.errorNoteNotUpdated;
            }

            return result;
        }
    }
}
