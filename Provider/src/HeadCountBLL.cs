/*
 * Builds, stores and fetches head counts, each a header with one line per child. Create takes a
 * fresh header from CreateEmpty, fills it from the child list DataManager returns for a program,
 * date, action and filter, and persists the header and its lines through UpdateTableInDB, which
 * calls DataSubmission.Check only when the transaction reports a commit. Download maps server DTOs
 * to models flagged not dirty, while GetSingle and GetList read the local database through the
 * head count DALs. GetFilterDescription turns the session name and filter settings into the
 * comma-separated text kept as the head count's description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider
{
    public class HeadCountBLL : BaseBLL
    {
        public HeadCountBLL()
        {
        }

        /// <summary>
        /// A new head count gets a fresh GUID, which its lines later reference, plus the current
        /// site's local time and the current user's display name.
        /// </summary>
        public HeadCountModel CreateEmpty()
        {
            var siteId = App.CurrentSite.Id;
            var headCount = new HeadCountModel
            {
                Guid = Guid.NewGuid().ToString(),
                HeadCountOn = DateTimeCenter.GetSiteTime(siteId),
                HeadCountBy = App.CurrentUser.DisplayName,
                SiteId = siteId
            };
            return headCount;
        }

        public async Task<HeadCountModel> Create(DateTime selectedDate, ProgramModel program, FilterModel filter, string headcountName, string actionName)
        {
            HeadCountLineBLL headCountLineBLL = new HeadCountLineBLL();
            var headCount = CreateEmpty();
            // Each child returned here becomes one line, so TotalCount below equals the size of
            // this list.
            var childList = await DataManager.Instance.GetChildList(program, selectedDate, actionName, null, filter);

            string sessionName = (program as SessionModel)?.SessionName;
            // A program with no session name of its own but with at least one session is described
            // with the all-sessions text; a program without sessions gets no session part.
            if(sessionName == null && program != null && program.Sessions.Count() > 0)
            {
                sessionName = AppResources.allSessions;
            }
            int? typeId = ActionNameType.GetHeadCountTypeIdBySignOutAction(actionName);

            headCount.HeadCountLines = new List<HeadCountLineModel>();
            headCount.IsDirty = true;
            headCount.Name = headcountName;
            headCount.ProgramName = program.Name;
            headCount.Description = GetFilterDescription(sessionName, filter);
            // actionName must map to a head count type id, since the nullable result is cast
            // straight to int.
            headCount.TypeId = (int)typeId;
            foreach (var child in childList)
            {
                headCount.HeadCountLines.Add(headCountLineBLL.Create(headCount.Guid, child));
            }

            //set status count
            headCount.TotalCount = headCount.HeadCountLines.Count;
            // Every new line starts unaccounted, so the accounted tally begins at zero.
            headCount.AccountedCount = 0;
            // Yields null when the save does not report a commit.
            return await UpdateTableInDB(headCount, DataSubmission.Action.INSERT);
        }

        public async Task<CommonResult<List<HeadCountModel>>> Download(string actionName, DateTime selectedDate)
        {
            // The server path embeds the selected date in dd-MM-yyyy form, the current site id and
            // the head count type id for the action.
            var path = string.Format(Constants.PathGetHeadCount, selectedDate.ToString("dd-MM-yyyy"), App.CurrentSite.Id, ActionNameType.GetHeadCountTypeIdBySignOutAction(actionName));

            var res = await new HttpRequestClient().GetRequest<IList<HeadCountDTO>>(path);

            var resData = new CommonResult<List<HeadCountModel>>();

            if (res.IsSuccess)
            {
                resData.IsSuccess = true;
                // Each DTO's header and lines are joined into one model, and both are flagged not
                // dirty because they come from the server.
                resData.Data = (res.Data.Select(x =>
                {
                    var hm = x.HeadCountModel;
                    hm.HeadCountLines = x.HeadCountLinesModel;
                    hm.IsDirty = false;
                    // A DTO may carry no lines, so the loop is skipped on null.
                    if (hm.HeadCountLines != null)
                    {
                        foreach (var line in hm.HeadCountLines)
                        {
                            line.IsDirty = false;
                        }
                    }
                    return hm;
                })).ToList();
                return resData;
            }
            else
            {
                // On failure Data is null and the HTTP client's error message is passed on.
                resData.IsSuccess = false;
                resData.Data = null;
                resData.ErrorMessage = res.ErrorMessage;
                return resData;
            }
        }

        public HeadCountModel GetSingle(int? id, string hcGuid, bool? isdirty)
        {
            var hcDAL = new HeadCountDAL(App.DB);
            var hcLineDAL = new HeadCountLineDAL(App.DB);
            // Filters by id, GUID and dirty flag. Only the first matching head count is used; null
            // when none matches.
            var result = hcDAL.Get(null, id, hcGuid, isdirty).FirstOrDefault();

            // Lines are read with the same id, GUID and dirty-flag arguments that selected the
            // header.
            if (result != null) result.HeadCountLines = hcLineDAL.GetLines(id, hcGuid, isdirty);
            return result;
        }

        public IList<HeadCountModel> GetList(string actionName, DateTime selectedDate, int siteId, int? id = null, string hcGuid = null, bool? isdirty = null)
        {
            var hcDAL = new HeadCountDAL(App.DB);
            var hcLineDAL = new HeadCountLineDAL(App.DB);
            // The DAL narrows by site, id, GUID and dirty flag; the head count type for the action
            // and the calendar day of selectedDate are then matched in memory. Lines are not
            // attached to the results here.
            return hcDAL.Get(siteId, id, hcGuid, isdirty).Where(x => x.TypeId == ActionNameType.GetHeadCountTypeIdBySignOutAction(actionName).Value && x.HeadCountOn.Date.Equals(selectedDate.Date)).ToList();
        }

        public async Task<HeadCountModel> UpdateTableInDB(HeadCountModel hcModel, DataSubmission.Action action)
        {
            bool isSuccess = false;
            // The callback handles two kinds of calls: a null argument performs the saves, and a
            // non-null bool records whether the transaction committed.
            App.DB.QueryWithTransaction(isCommited => {
                if(isCommited != null)
                {
                    isSuccess = (bool)isCommited;
                }
                else
                {
                    // The header is saved first, then each line, all within the one
                    // QueryWithTransaction call.
                    var dbHC = hcModel.GetDBHeadCount();
                    App.DB.SaveOrUpdate<HeadCount>(dbHC);

                    var dbHCLines = hcModel.GetDBHeadCountLines();

                    foreach(var hcLine in dbHCLines)
                    {
                        App.DB.SaveOrUpdate<HeadCountLine>(hcLine);
                    }
                }
            });
            // DataSubmission.Check is called only after a committed save; otherwise null is
            // returned and Check is not called.
            if (isSuccess)
            {
                await DataSubmission.Instance.Check(action);
            }
            return isSuccess ? hcModel : null;
        }

        public string GetFilterDescription(string sessionName, FilterModel model)
        {
            var orgGroupName = model.OrgGroup == null ? "" : model.OrgGroup.Name;
            // Missing or non-positive ages fall back to Constants.FromAge and Constants.ToAge, and
            // the age part is left out when both ends equal those defaults. For example, FromAge 0
            // with ToAge 5 becomes Constants.FromAge to 5, formatted with formatFilterAgeDesc
            // unless 5 equals Constants.ToAge.
            var fromAge = (model.Basic == null || model.Basic.FromAge == null || model.Basic.FromAge <= 0) ? Constants.FromAge : model.Basic.FromAge;
            var toAge = (model.Basic == null || model.Basic.ToAge == null || model.Basic.ToAge <= 0) ? Constants.ToAge : model.Basic.ToAge;
            var ageGroupName = (fromAge == Constants.FromAge && toAge == Constants.ToAge) ? "" : string.Format(AppResources.formatFilterAgeDesc, fromAge, toAge);

            string genderName = "";
            if (model.Basic != null && model.Basic.GenderId != null)
            {
                // Only the male and female gender ids produce a name; any other id adds nothing.
                switch (model.Basic.GenderId)
                {
                    case (int)GenderTypeEnum.MALE:
                        genderName = GenderType.Male;
                        break;
                    case (int)GenderTypeEnum.FEMALE:
                        genderName = GenderType.Female;
                        break;
                }
            }

            var desc = new List<string>();

            // A missing session name is left out, so the description never starts with ", ".
            if (!string.IsNullOrEmpty(sessionName))
                desc.Add(sessionName);

            if (! string.IsNullOrEmpty(orgGroupName))
                desc.Add(orgGroupName);

            if (!string.IsNullOrEmpty(ageGroupName))
                desc.Add(ageGroupName);

            if (! string.IsNullOrEmpty(genderName))
                desc.Add(genderName);

            // Parts appear in the order session, group, age, gender, so a session, a group and a
            // gender give "session, group, gender"; with no parts the result is an empty string.
            if (desc.Count() > 0)
                return string.Join(", ", desc);
            else
                return "";
        }
    }
}
