/*
 * Builds structured application log entries and deletes old ones through AppLogDAL, behind one
 * lazily created, lock-guarded shared instance. AddLog fills a new AppLog from several sources:
 * the calling class and method, device and app version details from CrossDeviceInfo and Constants,
 * and the signed-in user, current site, site-based time and level. The filled fields are then
 * copied into a string dictionary keyed by field name. DeleteLog hands the configured deletion day
 * count to the data layer.
 */
using Plugin.DeviceInfo;
using System.Collections.Generic;

namespace Provider
{
    public class AppLogger
    {
        #region Private Properties

        static AppLogger appLogger;
        private AppLogDAL appLogDAL;
        /// <summary>
        /// Guards creation of the instance, so concurrent first calls cannot build two loggers.
        /// </summary>
        static object locker = new object();

        #endregion

        #region Public Properties

        public static AppLogger Instance
        {
            get
            {
                lock (locker)
                {
                    if (appLogger == null)
                    {
                        appLogger = new AppLogger();
                    }
                    return appLogger;
                }
            }
        }

        #endregion

        #region Constructors

        private AppLogger()
        {
            appLogDAL = new AppLogDAL();
        }

        #endregion

        #region Private Functions

        private void AddDeviceInfo(AppLog log)
        {
            var deviceInfo = CrossDeviceInfo.Current;
            // The platform value is converted through DeviceType.GetValue before it is stored on
            // the log.
            log.DevicePlatform = DeviceType.GetValue(deviceInfo.Platform);
            log.DeviceVersion = deviceInfo.Version;
            log.DeviceVersionNumber = deviceInfo.VersionNumber.ToString();
            log.AppVersion = Constants.AppVersion;
        }

        private void AddOtherInfo(AppLog log, AppLogLevel level, string message, string stackTrace)
        {
            // With no signed-in user, UserId and UserName keep their default values.
            if (App.CurrentUser != null)
            {
                log.UserId = App.CurrentUser.Id;
                log.UserName = App.CurrentUser.DisplayName;
            }

            // Site fields are set only for a positive site id; a zero or negative id leaves them
            // at their defaults.
            if (Settings.CurrentSiteId > 0)
            {
                log.SiteId = Settings.CurrentSiteId;
                log.SiteName = Settings.CurrentSiteName;
            }
            // The timestamp comes from DateTimeCenter using the current site id, even when that id
            // is not positive.
            log.CreatedOn = DateTimeCenter.GetSiteDateIfDetermined(Settings.CurrentSiteId);
            // The enum level is converted through AppLogLevelType.GetValue, so Level holds the
            // mapped value rather than the enum.
            log.Level = AppLogLevelType.GetValue(level);
            log.Message = message;
            log.StackTrace = stackTrace;
        }
        #endregion

        #region Public Functions
        /// <summary>
        /// stackTrace defaults to empty, so callers with no exception can omit it. Example:
        /// className "Sync" and methodName "Run" give the Module "Class = Sync, Method = Run".
        /// </summary>
        public void AddLog(AppLogLevel level, string className, string methodName, string message, string stackTrace = "")
        {
            AppLog log = new AppLog
            {
                Module = $"Class = {className}, Method = {methodName}",
            };
            AddDeviceInfo(log);
            AddOtherInfo(log, level, message, stackTrace);
            // Mirrors each filled field as a string under its field name, with the id and date
            // fields converted by ToString.
            Dictionary<string, string> properties = new Dictionary<string, string>
                    {
                        {"UserId", log.UserId.ToString()},
                        {"SiteId", log.SiteId.ToString()},
                        {"UserName", log.UserName},
                        {"SiteName", log.SiteName},
                        {"AppVersion", log.AppVersion},
                        {"DevicePlatform", log.DevicePlatform},
                        {"DeviceVersion", log.DeviceVersion},
                        {"DeviceVersionNumber", log.DeviceVersionNumber},
                        {"Level", log.Level},
                        {"Message", log.Message},
                        {"StackTrace", log.StackTrace},
                        {"Module", log.Module},
                        {"CreatedOn", log.CreatedOn.ToString()}
                    };
        }

        #endregion

        #region Transactions        
        public void DeleteLog()
        {
            appLogDAL.Delete(Constants.AppLogDeletionDays);
        }
        #endregion
    }
}
