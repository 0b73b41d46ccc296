using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace Provider
{
    /// <summary>
    /// Push-notification registration with the server, the pending-booking check and the site's
    /// roll-call sync signal.
    /// </summary>
    public class NotificationUtil
    {
        public static NotificationUtil Instance { get; } = new NotificationUtil();

        /// <summary>
        /// The pending-booking indicator; ForceInvisible hides it while the booking manager is open.
        /// </summary>
        public static class BookingStatus
        {
            public static bool ForceInvisible { get; set; }
            public static int PendingCount { get; set; }
        }

        /// <summary>
        /// Reads the site's pending-booking count and tells the user when there are any.
        /// </summary>
        public async void BackgroundFetchPendingBooking(int siteId)
        {
            var result = await new HttpRequestClient().GetRequest<int>(string.Format(Constants.PathPullPendingBooking, siteId));
            if (!result.IsSuccess)
            {
                return;
            }
            BookingStatus.PendingCount = result.Data;
            if (result.Data > 0 && !BookingStatus.ForceInvisible)
            {
                Device.BeginInvokeOnMainThread(() => ToastUtil.ShowInfo(string.Format(AppResources.notifyPendingBooking, result.Data)));
            }
        }

        public Task<bool> Install()
        {
            return Send(Constants.PathInstallWithNotificationHub);
        }

        public Task<bool> Uninstall()
        {
            return Send(Constants.PathUninstallWithNotificationHub);
        }

        /// <summary>
        /// Asks the server to send a test notification to this device.
        /// </summary>
        public Task<bool> Check()
        {
            return Send(Constants.PathCheckWithNotificationHub);
        }

        /// <summary>
        /// True while the server has signalled roll-call changes for the current site that are not
        /// merged yet (DataDownload.MergeUpdatedAttendance clears it).
        /// </summary>
        public bool HasSyncForCurrentOrg()
        {
            lock (Database.locker)
            {
                return App.DB.GetDatabase().Find<RollCallSignalSync>(Settings.CurrentSiteId) != null;
            }
        }

        async Task<bool> Send(string path)
        {
            var installation = new
            {
                InstallationId = CrossDeviceInfo.Current.Id,
                Platform = Device.RuntimePlatform == Device.iOS ? "apns" : "gcm",
                PushChannel = DependencyService.Get<INotification>()?.GetNotificationToken(),
                SiteId = Settings.CurrentSiteId
            };
            var result = await new HttpRequestClient().PostJsonRequest<string>(path, JsonConvert.SerializeObject(installation));
            return result.IsSuccess;
        }
    }
}
