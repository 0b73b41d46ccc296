/*
 * Settings screen that shows the current user, site, driver display options, app lock timeout and
 * exit PIN switches, and edits them. Switch and option handlers write straight into Settings and
 * update their own labels; the app lock page instead reports back through IActionResult, and
 * OnActionResult rereads the timeout. Navigation handlers disable the tapped cell while the push
 * is awaited. Reset and log out replace Application.Current.MainPage, ending on LoginPage or a
 * user list.
 */
using System;
using FFImageLoading;
using FFImageLoading.Work;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class SettingPage : ContentPage, IActionResult, ILockable
    {
        public bool IsLockAllowed
        {
            get
            {
                return true;
            }
        }

        public SettingPage()
        {
            InitializeComponent();
            InitialData();
        }

        /// <summary>
        /// Runs once from the constructor; later changes refresh single labels through the
        /// handlers, not by calling this again.
        /// </summary>
        public void InitialData()
        {
            DisplayName.Text = App.CurrentUser.DisplayName;
            Username.Text = App.CurrentUser.Username;
            SiteName.Text = Settings.CurrentSiteName;

            lblPickup.Text = Settings.GetDriverDisplayOption(Settings.PickupDisplayOption);
            lblDropOff.Text = Settings.GetDriverDisplayOption(Settings.DropOffDisplayOption);

            lblAppLock.Text = AppLockTime.GetString(Settings.LockTimeout);

            signInSwitch.On = Settings.IsExitSignInPinRequired;
            signOutSwitch.On = Settings.IsExitSignOutPinRequired;
        }
        
        public async void OnSwitchUserTapped(object sender, EventArgs e)
        {
            // The cast assumes the sender is a ViewCell; the disable and re-enable around the push
            // block a second tap until it completes.
            ViewCell view = (ViewCell)sender;

            if (!view.IsEnabled) return;

            view.IsEnabled = false;
            await Navigation.PushAsync(new UserListPage());
            view.IsEnabled = true;
        }

        public async void OnSwitchSiteTapped(object sender, EventArgs e)
        {
            ViewCell view = (ViewCell)sender;

            if (!view.IsEnabled) return; //Blocking multiple tap

            view.IsEnabled = false;
            await Navigation.PushAsync(new SiteListPage());
            view.IsEnabled = true;
        }

        public async void OnResetTapped(object sender, EventArgs e)
        {
            // 1. Confirm with user to delete data
            await App.GlobalLayout.PreventMultiClicking(sender as View, async () =>
            {
                if (await DisplayAlert(
                AppResources.alertResetHeading,
                AppResources.alertResetMessage,
                AppResources.alertYes,
                AppResources.alertNo))
                {

                    // 2. If have work to update, upload data first
                    if (await DataSubmission.Instance.CheckFromData())
                    {
                        await DataSubmission.Instance.UploadAll(false);
                    }

                    // 3. If still have data to update, confirm the alert
                    if (await DataSubmission.Instance.CheckFromData())
                    {
                        // Reached only when the upload above left data pending; declining leaves
                        // local data and the current page as they are.
                        if (await DisplayAlert(
                            AppResources.alertResetDataHeading,
                            AppResources.alertResetDataMessage,
                            AppResources.alertYes,
                            AppResources.alertNo))
                        {
                            // 4. If user confirm, delete all data anyway
                            await App.DB.ClearLocalData();
                            Application.Current.MainPage = new LoginPage();
                        }
                    }
                    else
                    {
                        // Nothing is pending, so data is cleared without a second prompt.
                        await App.DB.ClearLocalData();
                        Application.Current.MainPage = new LoginPage();
                    }

                }
            });
        }

        public async void OnLogOutTapped(object sender, EventArgs e)
        {

            bool confirm = false;
            // The page-wide flag guards only the confirmation dialog: a second tap while it is
            // open leaves confirm false and does nothing.
            if (this.IsEnabled) { 
                this.IsEnabled = false;
                confirm = await DisplayAlert(string.Empty, AppResources.alertLogout, AppResources.alertOk, AppResources.alertCancel);
                this.IsEnabled = true;
            }

            if (confirm)
            {
                await App.GlobalLayout.PreventMultiClicking(this.Content, async () => {

                    UserBLL userBLL = new UserBLL();
                    // Zero or one stored users both count as the last user and log out the whole
                    // site.
                    if (userBLL.Get().Count <= 1)
                    {
                        // Logout the whole Site if this is the last User
                        // The uninstall goes first: it needs the user's token and the site.
                        await NotificationUtil.Instance.Uninstall();
                        await userBLL.LogOutSite();
                        App.GlobalLayout.IsStatusVisible = false;
                        Application.Current.MainPage = new LoginPage();
                    }
                    else
                    {
                        await userBLL.LogOutUser();
                        App.GlobalLayout.IsStatusVisible = false;
                        // Other users remain, so the user list is shown, wrapped in a
                        // NavigationPage, instead of the login page.
                        Application.Current.MainPage = new NavigationPage(new UserListPage());
                    }
                    // Shown after MainPage has been replaced, in both branches.
                    ToastUtil.ShowSuccess(AppResources.messageSignout);
                });
            }
        }

        public async void OnChangePinTapped(object sender, EventArgs e)
        {
            ViewCell view = (ViewCell)sender;

            if (!view.IsEnabled) return;

            view.IsEnabled = false;
            await Navigation.PushAsync(new SettingPinChangePage());
            view.IsEnabled = true;
        }

        public async void OnAppLockSetting(object sender, EventArgs e)
        {
            ViewCell view = (ViewCell)sender;

            if (!view.IsEnabled) return;

            view.IsEnabled = false;
            SettingAppLockPage appLockPage = new SettingAppLockPage();
            // This page is passed as the IActionResult callback so OnActionResult can refresh
            // lblAppLock.
            appLockPage.OnTimeoutSet = this;
            await Navigation.PushAsync(appLockPage);
            view.IsEnabled = true;

        }

        private void PinRequired_OnChanged(object sender, ToggledEventArgs e)
        {
            SwitchCell c = sender as SwitchCell;

            // One handler serves both switches; the sender is matched by reference to pick which
            // setting to store.
            if (c.Equals(signInSwitch))
            {
                Settings.IsExitSignInPinRequired = e.Value;
            }
            else if (c.Equals(signOutSwitch))
            {
                Settings.IsExitSignOutPinRequired = e.Value;
            }
        }

        private async void DriverOptions_OnChanged(object sender, EventArgs e)
        {
            // The cell is disabled while the action sheet is open and re-enabled at the end
            // whatever the choice.
            var option = sender as ViewCell;
            if (option.IsEnabled)
            {
                option.IsEnabled = false;
            }
            string action = await DisplayActionSheet(
                AppResources.settingAlertDriveOptions,
                AppResources.alertCancel,
                null,
                Settings.GetDriverDisplayOptions()
             );

            // A null or empty result and the cancel text both leave settings unchanged; otherwise
            // the shown text is mapped back to its enum and also becomes the label text.
            if (!string.IsNullOrEmpty(action))
            {
                if (!action.Equals(AppResources.alertCancel))
                {
                    Settings.DriverDisplayOptionsEnum selectedEnum = Settings.GetDriverOption(action);
                    if (option.Equals(pickupOptionCell))
                    {
                        lblPickup.Text = action;
                        Settings.PickupDisplayOption = selectedEnum;
                    }
                    else if (option.Equals(dropOffOptionCell))
                    {
                        lblDropOff.Text = action;
                        Settings.DropOffDisplayOption = selectedEnum;
                    }
                }
            }

            option.IsEnabled = true;
        }

        public async void OnNotificationSetup(object sender, EventArgs e)
        {
            // iOS installs through NotificationUtil and reports the result; Android only shows a
            // notice and forces a token renewal through the dependency service; other platforms do
            // nothing.
            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                await App.GlobalLayout.PreventMultiClicking(this.Content, async () => {

                    if (await NotificationUtil.Instance.Install())
                    {
                        await DisplayAlert(AppResources.Success, AppResources.messageInstallationSuccess, AppResources.alertOk);
                    }
                    else
                    {
                        await DisplayAlert(AppResources.alert, AppResources.messageInstallationFail, AppResources.alertOk);
                    }
                });
            }
            else if (Device.RuntimePlatform.Equals(Device.Android))
            {
                await DisplayAlert(AppResources.alert, "Once setup. You will receive notification on your device.", AppResources.alertOk);
                DependencyService.Get<INotification>(DependencyFetchTarget.GlobalInstance).ForceRenewTokenForAndroid();
            }
        }

        public async void OnNotificationCheck(object sender, EventArgs e)
        {
            // The explanation alert is awaited before the check starts; the error alert appears
            // only when Check returns false.
            await DisplayAlert(AppResources.titleNotiCheck, AppResources.messageNotiCheck, AppResources.alertOk);
            await App.GlobalLayout.PreventMultiClicking(this.Content, async () => {

                if (!await NotificationUtil.Instance.Check())
                {
                    await DisplayAlert(AppResources.alert, "There is an error calling to the server", AppResources.alertOk);
                }
            });
        }

        /// <summary>
        /// Caller and result are ignored; the label is rebuilt from Settings.LockTimeout.
        /// </summary>
        public void OnActionResult<T>(object caller, T result)
        {
            lblAppLock.Text = AppLockTime.GetString(Settings.LockTimeout);
        }
        
    }
}
