/*
 * Sends quick-booking requests and fetches bookable sessions over HTTP through HttpRequestClient.
 * The two upload methods wrap their arguments in a request model, serialize it to JSON with
 * Json.NET and post it to a fixed path constant. Session lookup issues a GET on a path built from
 * the current site and copies the outcome into a fresh CommonResult. Each call creates its own
 * client, and no state is kept between calls.
 */
using Newtonsoft.Json;
using Provider.BLL.Model.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Provider.BLL
{
    public class BookingBLL : BaseBLL
    {
        public BookingBLL()
        {
        }

        /// <summary>
        /// Regular bookings carry session ids only, as SptIds, so every child in childIds is booked
        /// into every id in sptIds.
        /// </summary>
        internal async Task<CommonResult<string>> UploadQuickBooking(int siteId, int[] childIds, int[] sptIds)
        {
            var json = new QuickBookingModel
            {
                SiteId = siteId,
                ChildIds = childIds,
                SptIds = sptIds,
            };

            string jsonBody = JsonConvert.SerializeObject(json);
            HttpRequestClient client = new HttpRequestClient();
            // The client's CommonResult is returned as produced, with no mapping or error handling
            // here.
            return await client.PostJsonRequest<string>(Constants.PathQuickBooking, jsonBody);
        }

        /// <summary>
        /// Holiday bookings send the full session models, including names and TypeId, rather than
        /// only their ids.
        /// </summary>
        internal async Task<CommonResult<string>> UploadQuickBookingHoliday(int siteId, int[] childIds, List<QuickBookingSessionModel> sessions)
        {
            var json = new QuickBookingHolidayModel
            {
                SiteId = siteId,
                ChildIds = childIds,
                Sessions = sessions,
            };

            string jsonBody = JsonConvert.SerializeObject(json);
            HttpRequestClient client = new HttpRequestClient();
            return await client.PostJsonRequest<string>(Constants.PathQuickBookingHoliday, jsonBody);
        }

        public async Task<CommonResult<IList<QuickBookingSessionModel>>> GetQuickBookingSessions(DateTime selectedDate)
        {
            // The path template is formatted with App.CurrentSite.Id as its only argument.
            var path = string.Format(Constants.PathGetQuickBookingSessions, App.CurrentSite.Id);
            HttpRequestClient client = new HttpRequestClient();
            var result = new CommonResult<IList<QuickBookingSessionModel>>();
            var response = await client.GetRequest<IList<QuickBookingSessionModel>>(path);

            // Only IsSuccess, Data and ErrorMessage are carried over from the client's response.
            if (response.IsSuccess)
            {
                result.IsSuccess = true;
                result.Data = response.Data;
            }
            else
            {
                // On failure, Data is set to null, so callers must check IsSuccess before reading
                // Data.
                result.IsSuccess = false;
                result.Data = null;
                result.ErrorMessage = response.ErrorMessage;

            }
            return result;
        }
    }
}
