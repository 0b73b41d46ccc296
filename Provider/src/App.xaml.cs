/*
 * Acts as the application root: it holds the static shared state (database, view models, current
 * user, filter, permissions and sites), picks the first page at startup and routes between the
 * login, user list, site list, initialization and main pages. The CurrentSite getter looks up the
 * selected site under UserBLL.user_mutex and, when no site is found, replaces MainPage as a side
 * effect. Lifecycle hooks clear local data on sleep and fetch pending bookings on resume or when
 * connectivity returns. AccessSitePage is the entry point for opening a site: a site that is not
 * initialized goes through a settings download, a clock check and an initialization prompt, while
 * an initialized site refreshes its settings and switches to the main page.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using System.Net.Http;
using System.ComponentModel;
using System.Net.Http.Headers;
using Xamarin.Forms.Internals;
using Plugin.Connectivity;

namespace Provider
{
    public partial class App : Application, INotifyPropertyChanged
    {
        public static Color BrandColor = Color.FromHex("#FAA128");

        private static UserModel currentUser = null;
        /// <summary>
        /// Created once and exposed without a setter, so every caller reads and changes this same
        /// filter instance.
        /// </summary>
        private static UserFilterModel currentFilter = new UserFilterModel();

        public static Database DB { get; set; }

        public static GlobalLayoutViewModel GlobalLayout { get; set; }

        public static IList<string> CurrentPermissions { get; set; }

        public static IList<AccessSiteDTO> CurrentAccessSites { get; set; }

        public static DataStatusViewModel CurrentDataStatus { get; set; }

        /// <summary>
        /// The as-cast yields null if the running Application is not an App.
        /// </summary>
        public static App Instance
        {
            get
            {
                return Application.Current as App;
            }
        }

        /// <summary>
        /// The getter recomputes the date from the stored site id on every read, so raising the
        /// change notification is enough to refresh bound views.
        /// </summary>
        public DateTime DisplaySiteDate
        {
            get
            {
                return DateTimeCenter.GetSiteDateIfDetermined(Settings.CurrentSiteId);
            }
            set
            {
                // The assigned value is discarded; only the notification matters, because it makes
                // bindings read the getter again.
                OnPropertyChanged("DisplaySiteDate");
            }
        }
        public static UserModel CurrentUser
        {
            get
            {
                return currentUser;
            }
            set
            {
                currentUser = value;
            }
        }

        public static UserFilterModel CurrentFilter
        {
            get
            {
                return currentFilter;
            }
        }
        /// <summary>
        /// Every read queries the site and may navigate as well, so reading this property from a
        /// page can replace MainPage. The finally block releases the mutex even when the lookup or
        /// navigation throws.
        /// </summary>
        public static AccessSite CurrentSite
        {
            get
            {
                try
                {
                    UserBLL.user_mutex.Wait();

                    SiteBLL siteBLL = new SiteBLL();

                    AccessSite site = siteBLL.Get(Settings.CurrentSiteId, CurrentUser.Id);

                    // Applies only when no site is stored (Id 0) for a real user. From
                    // UserListPage the list is rebuilt; from any page other than SiteListPage the
                    // user is sent to the site list. Both return a placeholder site with Id 0. If
                    // SiteListPage is already showing, null is returned without navigating.
                    if (site == null && Settings.CurrentSiteId == 0 && CurrentUser.Id > 0)
                    {
                        if (Application.Current.MainPage is NavigationPage && (Application.Current.MainPage as NavigationPage).CurrentPage is UserListPage)
                        {
                            Application.Current.MainPage = new NavigationPage(new UserListPage());
                            return new AccessSite { Id = 0, Name = "Unknown", UserId = 0, TypeId = (int)SiteType.User };
                        }

                        if (Application.Current.MainPage is NavigationPage && !((Application.Current.MainPage as NavigationPage).CurrentPage is SiteListPage))
                        { 
                            Application.Current.MainPage = new NavigationPage(new SiteListPage());
                            return new AccessSite { Id = 0, Name = "Unknown", UserId = 0, TypeId = (int)SiteType.User };
                        }
                    }
                    else if (site == null && !(Application.Current.MainPage is LoginPage))
                    {
                        Application.Current.MainPage = new LoginPage();
                    }
                    return site;
                }
                finally
                {
                    UserBLL.user_mutex.Release();
                }
            }
        }
        public static SiteSetting CurrentSetting
        {
            get
            {
                SiteBLL siteBLL = new SiteBLL();
                // When CurrentSite returns the placeholder or no site, this reads the setting for site Id 0.
                return siteBLL.GetSetting(CurrentSite?.Id ?? 0);
            }
        }


        /// <summary>
        /// The start page depends on stored users: the user list if any user exists, otherwise the
        /// login page.
        /// </summary>
        public App()
        {
            InitializeComponent();

            DB = new Database();

            var appLocker = AppLocker.Instance;

            appLocker.StartTimer();

            CurrentDataStatus = new DataStatusViewModel();
            GlobalLayout = new GlobalLayoutViewModel();

            UserBLL userBLL = new UserBLL();
            bool hasAnyUser = userBLL.HasAnyUser();

            if (hasAnyUser)
            {
              MainPage = new NavigationPage(new UserListPage());
            }
            else
            {
              MainPage = new LoginPage();
            }

            // On reconnect, pending bookings are fetched for whichever site id is stored at that
            // moment.
            CrossConnectivity.Current.ConnectivityChanged += (sender, e) =>
            {
                if (e.IsConnected)
                {
                   NotificationUtil.Instance.BackgroundFetchPendingBooking(Settings.CurrentSiteId);
                }
            };
        }

        /// <summary>
        /// The check stops an existing login page from being replaced, and so reset, by repeated
        /// failures.
        /// </summary>
        public void OnAuthFailure()
        {
            if (!(MainPage is LoginPage))
            {
                MainPage = new LoginPage();
            }
        }

        /// <summary>
        /// Runs the version check only on iOS. The method is async void, so the framework does not
        /// await it.
        /// </summary>
        protected override async void OnStart()
        {
            // Handle when your app starts
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                await Instance.DisplayUpgradeIfOutdated();
            }
        }

        /// <summary>
        /// Clears inactive roll calls, inactive org groups, the log, and past attendance for the
        /// current site, in that order.
        /// </summary>
        protected override void OnSleep()
        {
            new AttendanceBLL().DeleteAllInactiveRollCall();
            new FilterBLL().DeleteInactiveOrgGroup();
            AppLogger.Instance.DeleteLog();
            new AttendanceBLL().DeletePastData(Settings.CurrentSiteId);
        }

        protected override void OnResume()
        {
            // A site id of 0 also passes the greater-than -1 check.
            if (IsConnected() && Settings.CurrentSiteId > -1)
            {
                NotificationUtil.Instance.BackgroundFetchPendingBooking(Settings.CurrentSiteId);
            }
        }

        /// <summary>
        /// The assignment exists only to fire PropertyChanged, because the setter ignores its
        /// value.
        /// </summary>
        public void TimerExecute()
        {
            DisplaySiteDate = DateTimeCenter.GetSiteDateIfDetermined(Settings.CurrentSiteId);
        }

        public async Task DisplayUpgradeIfOutdated()
        {
            if (this.IsConnected())
            {
                VersionAction action = await Provider.Version1.ApiServer.Version.CheckLatest();
                await DisplayUpgradeUI(action);
            }
        }

        /// <summary>
        /// For UpgradeRequired, the method calls itself again after each dismissal with the same
        /// action, so the alert keeps reappearing and blocks further use. UpgradeOptional shows a
        /// platform-specific message once, and any other action shows nothing.
        /// </summary>
        public async Task DisplayUpgradeUI(VersionAction action)
        {
            if (action.Equals(VersionAction.UpgradeRequired))
            {
                await this.MainPage.DisplayAlert(AppResources.alertOutOfDate, AppResources.alertUpgradeRequire, AppResources.alertOk);
                await DisplayUpgradeUI(action);
            }
            else if (action.Equals(VersionAction.UpgradeOptional))
            {
                await this.MainPage.DisplayAlert(AppResources.alertOutOfDate, Device.RuntimePlatform.Equals("Android") ? AppResources.alertUpgradeOptional_android : AppResources.alertUpgradeOptional_iOS, AppResources.alertOk);
            }
        }

        /// <summary>
        /// Initial references are inserted after either branch finishes. In the uninitialized
        /// branch, that is after the prompt has been answered and any page push has completed.
        /// </summary>
        public async Task AccessSitePage(AccessSite site)
        {
            var isSiteInitialized = DataDownload.Instance.IsSiteInitialized(site.Id);
            if (!isSiteInitialized)
            {
                await GoToInitializedPage(site);
            }
            else
            {
                SiteBLL siteBLL = new SiteBLL();
                await siteBLL.GetRemoteSettings(site.Id);
                GoToMain(site);
            }
            SiteReferenceBLL siteReferenceBLL = new SiteReferenceBLL();
            siteReferenceBLL.InsertInitialReferences();
        }

        /// <summary>
        /// InitializePage is pushed only when the remote settings arrive, the clock check passes
        /// and the user answers yes. The cast assumes MainPage is a NavigationPage.
        /// </summary>
        public async Task GoToInitializedPage(AccessSite site)
        {
            SiteBLL siteBLL = new SiteBLL();
            SiteSetting settings = await siteBLL.GetRemoteSettings(site.Id);

            if (settings != null)
            {
                var isCorrectTime = await IsCorrectTimeWithLocal(site.Id, settings);

                if (isCorrectTime)
                {
                    var navigationPage = Application.Current.MainPage as NavigationPage;

                    var initialiaze = await navigationPage.DisplayAlert(AppResources.alertSiteInitializationTitle, AppResources.alertSiteInitialisation, AppResources.alertYes, AppResources.alertNo);
                    if (initialiaze)
                    {
                        var initializePage = new InitializePage(site);
                        await navigationPage.PushAsync(initializePage);
                    }
                }
            }
            else
            {
                ToastUtil.ShowError("Unable to get the selected site settings.");
            }
        }

        /// <summary>
        /// The site name and id are saved before the settings check, so the site becomes current
        /// even when no local settings exist and the page stays put. The page swap is posted to the
        /// UI thread.
        /// </summary>
        public void GoToMain(AccessSite site)
        {
            SiteBLL siteBLL = new SiteBLL();
            SiteSetting settings = siteBLL.GetSetting(site.Id);

            Settings.CurrentSiteName = site.Name;
            Settings.CurrentSiteId = site.Id;

            if (null != settings)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new NavigationPage(new MainPage());
                });
            }
        }

        /// <summary>
        /// The pass/fail decision comes only from DateTimeCenter for siteId. The settings'
        /// CurrentDateTime is used only to format the alert text.
        /// </summary>
        public async Task<bool> IsCorrectTimeWithLocal(int siteId ,SiteSetting settings)
        {
            DateTime currentaDataTime = settings.CurrentDateTime;
            if (!DateTimeCenter.IsCorrectTime(siteId))
            {
                await this.MainPage.DisplayAlert(AppResources.alertTimeInconsistentHeading, string.Format(AppResources.alertTimeInconsistentMessage, currentaDataTime.ToString(Constants.DateTimeFormat)), AppResources.alertOk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the connectivity plugin is unsupported on the platform, and otherwise
        /// the current connection state.
        /// </summary>
        public bool IsConnected()
        {
            return (!CrossConnectivity.IsSupported) || (CrossConnectivity.IsSupported && CrossConnectivity.Current.IsConnected);
        }
    }
}
