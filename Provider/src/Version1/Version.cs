/*
 * Asks the server whether the running app version should be upgraded. The answer -1 means no
 * upgrade, 0 means optional and 1 means required. Any other value, and any failed request, is
 * treated as no upgrade needed.
 */
using System;
using System.Threading.Tasks;

namespace Provider.Version1
{
    public partial class ApiServer
    {
        public class Version : ApiServer.Base
        {
            public async static Task<VersionAction> CheckLatest()
            {
                // The current app version is placed into the versioning path template.
                string url = string.Format(Constants.PathCheckVersioning, Constants.AppVersion);
                CommonResult<int> checkResult = await new HttpRequestClient().GetRequest<int>(url);

                if (checkResult.IsSuccess)
                {
                    switch (checkResult.Data)
                    {
                        case -1:
                            return VersionAction.UpgradeNoNeed;
                        case 0:
                            return VersionAction.UpgradeOptional;
                        case 1:
                            return VersionAction.UpgradeRequired;
                        default:
                            return VersionAction.UpgradeNoNeed;
                    }
                }
                else
                {
                    return VersionAction.UpgradeNoNeed;
                }
            }
        }
    }
}
