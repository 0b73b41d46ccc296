/*
 * Stores dynamic field rows one at a time under the given site, overwriting each row's SiteId
 * before saving.
 */
using System;
using System.Collections.Generic;

namespace Provider
{
    public class DynamicFieldBLL
    {
        public async System.Threading.Tasks.Task<CommonResult<bool>> Save(int siteId, IList<DynamicFieldData> dynamicFieldData, Func<int, System.Threading.Tasks.Task<bool>> progress = null)
        {
            foreach (var item in dynamicFieldData)
            {
                item.SiteId = siteId;
                App.DB.SaveOrUpdate(item);
                if (progress != null)
                {
                    // The callback gets 1 per saved row; if it returns false, rows already saved
                    // stay saved and null is returned, so with 5 rows and a stop after the 2nd, 2
                    // are stored.
                    var shouldContinue = await progress(1);
                    if (!shouldContinue)
                    {
                        AppLogger.Instance.AddLog(AppLogLevel.Information, "DynamicFieldBLL", "Save", "Save dynamic data", "");
                        return null;
                    }
                }
            }
            return new CommonResult<bool>() { IsSuccess = true, Data = true };
        }
    }
}
