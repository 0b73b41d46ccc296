/*
 * Lists the users stored on the device. Tapping a user asks for that user's PIN on a KeyPadPage. A
 * valid PIN then opens the current site, sends the user to the site list, or shows a no-permission
 * alert. Removing a user refreshes the list. When no users remain, the app is reset to LoginPage
 * and the current user and site settings are cleared. The global status bar is hidden while the
 * page is shown.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Provider;
using Xamarin.Forms;

namespace Provider
{
    public partial class UserListPage : ContentPage, ILockable
    {
        public bool IsLockAllowed
        {
            get
            {
                // Locking is allowed only while a user is signed in.
                if (App.CurrentUser != null)
                {
                    return true;
                }

                return false;
            }
        }

        public BaseListModel<UserModel> UserList { get; set; }

        public UserModel SelectedUser { get; set; }

        public UserListPage()
        {
            App.GlobalLayout.IsStatusVisible = false;

            InitializeComponent();

            Refresh();

            // The title is set only when a site has been chosen, meaning its Id is above 0.
            if(Settings.CurrentSiteId > 0)
            {
                Title = new SiteBLL().GetName(Settings.CurrentSiteId);
            }
        }

        protected override void OnAppearing()
        {
            App.GlobalLayout.IsStatusVisible = false;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.GlobalLayout.IsStatusVisible = true;
        }

        public ICommand OnRemoveCommand => new Command(async (userId) =>
        {
            var userBLL = new UserBLL();
            // The command parameter is cast to an int user Id and matched against the collection
            // that is currently bound.
            var matchUser = ((ObservableCollection<UserModel>)userListView.ItemsSource).Where(x => x.Id == (int)userId).FirstOrDefault();

            if (matchUser != null)
            {
                // The signed-in user cannot be removed from the list.
                if (App.CurrentUser != null && App.CurrentUser.Id == matchUser.Id)
                {
                    ToastUtil.ShowError(AppResources.errorUserNotRemovable);
                    return;
                }

                userBLL.RemoveUser(matchUser.Id);
                Refresh();
            }
        });

        public void OnAddTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LoginPage());
        }

        /// <summary>
        /// Clearing the selection keeps the tapped row from staying highlighted.
        /// </summary>
        public void OnItemSelected(object sender, EventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        public async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            View view = sender as View;
            if (!view.IsEnabled)
            {
                return;
            }

            view.IsEnabled = false;

            SelectedUser = e.Item as UserModel;

            // The keypad validates the entry against the user's PinCode and calls OnPinValid once
            // the PIN is correct.
            var keyPadPage = new KeyPadPage(SelectedUser.PinCode, false, KeyPadPage.UnLockType.ValidationUserOnly);
            keyPadPage.OnPinValid = OnPinValid();
            await Navigation.PushModalAsync(keyPadPage);

            view.IsEnabled = true;
        }

        public void Refresh()
        {
            var userBLL = new UserBLL();
            var users = userBLL.Get();

            // With no users left, the main page becomes LoginPage and the user, site Id and site
            // name are reset, and the list is not rebuilt.
            if (users.Count() == 0)
            {
                Application.Current.MainPage = new LoginPage();

                App.CurrentUser = null;
                Settings.CurrentSiteId = 0;
                Settings.CurrentSiteName = "";

                return;
            }

            UserList = new BaseListModel<UserModel>(users);
            userListView.ItemsSource = UserList.Models;
        }

        /// <summary>
        /// Each call returns a new delegate, which reads SelectedUser when it runs, so it acts on
        /// the user tapped last.
        /// </summary>
        public Action OnPinValid() => async () =>
        {
           var accessSiteBLL = new SiteBLL();
            var accessSite = new AccessSite();
            // The result has three states. Null means the site has no access record for the user.
            // True means access is granted and accessSite is filled in. False means access is
            // denied.
            var isAccessible = accessSiteBLL.IsAccessible(out accessSite, Settings.CurrentSiteId, SelectedUser);

            if(isAccessible == null) // No Site access yet
            {
                App.CurrentUser = SelectedUser;
                Application.Current.MainPage = new NavigationPage(new SiteListPage());
            }
            else if (isAccessible == true) // Site has valid access
            {
                App.CurrentUser = SelectedUser;
                await App.Instance.AccessSitePage(accessSite);
                return;
            }
            else if (isAccessible == false) // No access specified
            {
                // The message names the user and the stored site name.
                string alertMessage = string.Format(AppResources.formatNoSitePermission, SelectedUser.DisplayName, Settings.CurrentSiteName);
                await DisplayAlert(AppResources.alert, alertMessage, AppResources.alertOk);
            }
        };

        public void OnCancel()
        {
            // No need for implementation
        }
    }
}
