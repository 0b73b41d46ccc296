/*
 * Creates, downloads, reads and updates the per-child lines of a head count. Create fills a line
 * from CreateEmpty with a child's details. SetAccounted changes a line's accounted status: a line
 * with id 0 is saved locally together with its header's tally, while a line with an id is sent to
 * the server at once and restored in memory if that fails. The generic UpdateTableInDB writes any
 * record through App.DB and calls DataSubmission.Check only when the write returns a positive
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
    public class HeadCountLineBLL : BaseBLL
    {
        public HeadCountLineBLL()
        {
        }

        /// <summary>
        /// The line is timestamped in the given site's local time and starts active, unaccounted
        /// and not dirty; Create then sets the child fields.
        /// </summary>
        public HeadCountLineModel CreateEmpty(int siteId, string headCountGuid)
        {
            var headCountLine = new HeadCountLineModel
            {
                Guid = Guid.NewGuid().ToString(),
                HeadCountGuid = headCountGuid,
                HeadCountOn = DateTimeCenter.GetSiteTime(siteId),
                HeadCountBy = App.CurrentUser.DisplayName,
                IsAccounted = false,
                IsDirty = false,
                IsActive = true
            };

            return headCountLine;
        }

        public HeadCountLineModel Create(string headCountGuid, ChildModel child)
        {
            var headCountLine = CreateEmpty(child.SiteId, headCountGuid);
            headCountLine.ChildId = child.Id;
            headCountLine.ChildName = child.DisplayName;
            headCountLine.ChildPhoto = child.PhotoName;
            // Only the first attendance in the child's list is linked; a child with no attendance
            // list or an empty one gets 0.
            headCountLine.AttendanceId = (child.AttendanceList != null && child.AttendanceList.Count > 0) ? child.AttendanceList[0].Id : 0;
            return headCountLine;
        }

        public async Task<CommonResult<IList<HeadCountLineModel>>> Download(string hcGuid)
        {
            var path = string.Format(Constants.PathGetHeadCountLinesByGuid, hcGuid);
            var res = await new HttpRequestClient().GetRequest<IList<HeadCountLineDTO>>(path);

            var resData = new CommonResult<IList<HeadCountLineModel>>();

            if (res.IsSuccess)
            {
                resData.IsSuccess = true;
                // Lines from the server are flagged not dirty; on failure Data stays unset and
                // only the error message is passed on.
                resData.Data = (res.Data.Select(x =>
                {
                    var hm = x.HeadCountLineModel;
                    hm.IsDirty = false;
                    return hm;
                })).ToList();
                return resData;
            }
            else
            {
                resData.IsSuccess = false;
                resData.ErrorMessage = res.ErrorMessage;
                return resData;
            }
        }

        public IList<HeadCountLineModel> GetList(string guid)
        {
            var hclDAL = new HeadCountLineDAL(App.DB);
            // Looks up lines by head count GUID alone, passing null for the id and the dirty flag.
            return hclDAL.GetLines(null, guid, null);
        }

        public async Task<bool> SetAccounted(int siteId, HeadCountLineModel model, bool isAccounted)
        {
            var hcBLL = new HeadCountBLL();
            // The previous values are captured so the model can be restored if the server rejects
            // the change.
            var prevDate = model.HeadCountOn;
            var prevBy = model.HeadCountBy;
            var prevStatus = model.Status;
            var prevNotes = model.Notes;
            var prevAccounted = model.IsAccounted;
            var prevDirty = model.IsDirty;
            // Status follows from the flag and the notes: unaccounting clears the notes and sets
            // Unaccounted; accounting with no notes sets Accounted; accounting with notes sets
            // Absent.
            if(! isAccounted)
            {
                model.Status = (int)HeadCountStatus.Unaccounted;
                model.Notes = "";
            }
            else if (isAccounted && string.IsNullOrEmpty(model.Notes))
            {
                model.Status = (int)HeadCountStatus.Accounted;
            }
            else
            {
                model.Status = (int)HeadCountStatus.Absent;
            }
            model.HeadCountOn = DateTimeCenter.GetSiteTime(siteId);
            model.HeadCountBy = App.CurrentUser.DisplayName;
            model.IsAccounted = isAccounted;
            model.IsDirty = true;

            // A line with id 0 is saved locally, and DataSubmission.Check is called; a line with
            // an id is sent straight to the server instead.
            if(model.Id == 0)
            {
                HeadCountModel hcModel = hcBLL.GetSingle(null, model.HeadCountGuid, null);
                // A line whose head count is not stored has no tally to update.
                if (hcModel != null)
                {
                    // The header's tally moves by one in the direction of the change, for example
                    // 3 becomes 4 when accounting and 2 when unaccounting.
                    hcModel.AccountedCount = isAccounted ? (hcModel.AccountedCount + 1) : (hcModel.AccountedCount - 1);
                    await UpdateTableInDB(hcModel.GetDBHeadCount(), DataSubmission.Action.INSERT);
                }
                await UpdateTableInDB(model.GetDBHeadCountLine(), DataSubmission.Action.INSERT);
                return isAccounted;
            }
            else
            {
                // For a line that has an id, nothing is written locally here; the server call
                // alone carries the change.
                var result = await DataSubmission.Instance.SendSingleHeadCountLine(model);
                // If sending fails, the line's previous state is restored and the opposite state
                // is returned so the UI can revert.
                if(! result.IsSuccess)
                {
                    model.HeadCountBy = prevBy;
                    model.HeadCountOn = prevDate;
                    model.Status = prevStatus;
                    model.Notes = prevNotes;
                    model.IsAccounted = prevAccounted;
                    model.IsDirty = prevDirty;
                    ToastUtil.ShowError(result.ErrorMessage);
                    return !isAccounted;
                }
            }
            
            return isAccounted;
        }

        /// <summary>
        /// Works for any type App.DB can save; a result of zero or less counts as failure and skips
        /// the submission check.
        /// </summary>
        public async Task<bool> UpdateTableInDB<T>(T dbData, DataSubmission.Action action)
        {
            var res = App.DB.SaveOrUpdate<T>(dbData);
            if (res > 0)
            {
                await DataSubmission.Instance.Check(action);
                return true;
            }
            return false;
        }
    }
}
