/*
 * ApiServer.Base wraps results in CommonResult: OK sets the data and a success flag, while Error
 * keeps only the message and leaves the data at its default. StaffManagement downloads the roster
 * for a site and day, keeps the active entries, sorts them, and converts them to StaffModel
 * through StaffDAL using the App.DB connection. A failed download becomes an Error result carrying
 * the download's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Provider.Version1
{
    public partial class ApiServer
    {
        public ApiServer()
        {
        }


        public class Base
        {
            protected CommonResult<T> OK<T>(T data)
            {
                return new CommonResult<T>()
                {
                    Data = data,
                    IsSuccess = true,
                    ErrorMessage = string.Empty,
                };
            }

            /// <summary>
            /// className, methodName and stackTrace are accepted but not stored in the result.
            /// </summary>
            protected CommonResult<T> Error<T>(string className, string methodName, string message, string stackTrace)
            {
                return new CommonResult<T>()
                {
                    Data = default(T),
                    IsSuccess = false,
                    ErrorMessage = message,
                };
            }
        }

        public class StaffManagement : ApiServer.Base
        {
            public async Task<CommonResult<IList<StaffModel>>> GetClockInOutByDay(int siteId, DateTime day)
            {
                // The day is sent as a four-digit year, two-digit month and two-digit day joined
                // by hyphens; the time part is dropped.
                CommonResult<IEnumerable<StaffRosterDTO>> rosterResult = await DataDownload.Instance.FetchStaffRoster(siteId, day.ToString("yyyy-MM-dd"));
                if (rosterResult.IsSuccess)
                {
                    // Each OrderBy re-sorts the whole sequence, and LINQ's sort is stable. The
                    // final order is therefore by FirstName, with ties ordered by LastName and
                    // then by StartDate.
                    IList<StaffModel> result = new StaffDAL(App.DB).ConvertToStaffModel(rosterResult.Data.Where(x => x.IsActive).OrderBy(x => x.StartDate).OrderBy(x => x.LastName).OrderBy(x => x.FirstName).Select(x => x.GetStaffRosterDB()));

                    return OK<IList<StaffModel>>(result);
                }
                else
                {
                    return Error<IList<StaffModel>>(nameof(StaffManagement), nameof(GetClockInOutByDay), rosterResult.ErrorMessage, string.Empty);
                }
            }
        }
    }
}
