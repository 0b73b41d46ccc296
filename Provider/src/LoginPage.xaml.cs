/*
 * Signs a user in from the login form, checks that user against the remembered site, then opens
 * the site, the site list or a PIN setup keypad. The page snapshots App.CurrentUser and
 * App.CurrentAccessSites when built, and the paths that reject a login (bad credentials, denied
 * site, failed settings or clock check, cancelled PIN setup, thrown exception) put that snapshot
 * back through ResetUser. Order matters: UserBLL.Login must set App.CurrentUser before
 * AttemptAccessSite reads it, and remote settings are fetched only when Settings.CurrentSiteId is
 * above 0.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage {
		public UserModel SelectedUser { get; set; }
		private UserModel previousUser { get; set; }
		private IList<AccessSiteDTO> previousSites { get; set; }
		
		public LoginPage() {
			// Captured so that a failed or rejected login can put back the previously signed-in
			// user.
			previousUser = App.CurrentUser;
			previousSites = App.CurrentAccessSites;
			InitializeComponent();
		}

		async void OnLoginButtonClicked(object sender, EventArgs e) {
			var siteBLL = new SiteBLL();
			var button = sender as View;
			// Disabling the button and showing the indicator blocks repeated taps while login
			// awaits; each exit path below turns both back.
			if (button != null) button.IsEnabled = false;
			indicator.IsVisible = true;
			try {
				messageLabel.Text = string.Empty;
				var username = usernameEntry.Text;
				var password = passwordEntry.Text;
				
				if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(password)) {
					var userBLL = new UserBLL();
					var isVerified = await userBLL.Login(username, password);
					// Both a true result and a non-null App.CurrentUser are needed, because
					// everything after this reads App.CurrentUser.
					if (isVerified && App.CurrentUser != null) {
						AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "OnLoginButtonClicked", "Authenticated", "");
						if (await AttemptAccessSite()) {
							AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "OnLoginButtonClicked", "CurrentSiteId", Settings.CurrentSiteId.ToString());
							// A site id of 0 or less means no site was remembered; the site list
							// is shown later instead.
							if(Settings.CurrentSiteId > 0) {
								var isSuccess = true;
								var settings = await siteBLL.GetRemoteSettings(Settings.CurrentSiteId);
								if (settings == null){
									ToastUtil.ShowError(AppResources.errorSettingFailed);
									isSuccess = false;
									AppLogger.Instance.AddLog(AppLogLevel.Error, "LoginPage", "OnLoginButtonClicked", "Settings = null", "");
								} else if(await App.Instance.IsCorrectTimeWithLocal(Settings.CurrentSiteId, settings) == false) {
									isSuccess = false;
									AppLogger.Instance.AddLog(AppLogLevel.Error, "LoginPage", "OnLoginButtonClicked", "Wrong Time", "");
								}

								// Restores the earlier user but leaves the new login's stored data
								// in place.
								if(!isSuccess) {
									if (button != null) button.IsEnabled = true;
									indicator.IsVisible = false;
									ResetUser();
									return;
								}                            
							}    
							
							// A user without a PIN must set one; cancelling removes the user that
							// was just signed in and puts back the earlier one.
							if (string.IsNullOrWhiteSpace(App.CurrentUser.PinCode)) {
								AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "OnLoginButtonClicked", "PIN Code Empty", "");
								var page = new KeyPadPage(App.CurrentUser.PinCode, isUpdate: true);
								// KeyPadPage invokes this only after the new PIN is saved remotely
								// and the keypad has popped itself, so navigation starts from this
								// page.
								page.OnPinValid = async () => {
									await MoveToNextPage();
								};
								page.OnCancel = () => {
									// The new user's id is read before ResetUser replaces
									// App.CurrentUser; swapping these two lines would remove the
									// earlier user instead.
									userBLL.RemoveUser(App.CurrentUser.Id);
									ResetUser();
								};
								SelectedUser = App.CurrentUser;
								await Navigation.PushModalAsync(page);
							} else {
								await MoveToNextPage();
							}  
						}
					}
					else {
						ResetUser();
						messageLabel.Text = AppResources.errorLoginFailed;
						passwordEntry.Text = string.Empty;
					}
				}
				else {
					messageLabel.Text = AppResources.errorUserAndPassEmpty;
					passwordEntry.Text = string.Empty;
				}
				indicator.IsVisible = false;
				if (button != null)	button.IsEnabled = true;          
			}
			catch (Exception ex) {
				AppLogger.Instance.AddLog(AppLogLevel.Error, "LoginPage", "OnLoginButtonClicked", "Exception thrown at login", ex.ToString());
				AppLogger.Instance.AddLog(AppLogLevel.Error, "LoginPage", "OnLoginButtonClicked", ex.Message, ex.StackTrace);
				// The exception may come after login already replaced App.CurrentUser, so the
				// earlier user is restored here too.
				ResetUser();
				messageLabel.Text = AppResources.errorLoginError;
				passwordEntry.Text = string.Empty;
				indicator.IsVisible = false;
				if(button != null) button.IsEnabled = true;
			}
		}

		public async Task MoveToNextPage() {
			// For example, a remembered site id of 5 opens that site through
			// App.Instance.AccessSitePage, while 0 replaces the whole page stack with the site
			// list.
			if (Settings.CurrentSiteId > 0) {
				await App.Instance.AccessSitePage(App.CurrentSite);
			}
			else {
				Application.Current.MainPage = new NavigationPage(new SiteListPage());
			}
		}
		
		/// <summary>
		/// Returns true when there is no remembered site (null), or when access is granted and the
		/// site is stored; returns false after an alert when access is denied.
		/// </summary>
		private async Task<bool> AttemptAccessSite() {
			var bll = new SiteBLL();
			// The result is a nullable bool: null means no remembered site, true means access is
			// granted, and false means it is denied.
			var isAccessible = bll.IsAccessible(out var site, Settings.CurrentSiteId, App.CurrentUser);
			AppLogger.Instance.AddLog(AppLogLevel.Information, "LoginPage", "LoginPage", "isAccessible", isAccessible == null ? "NULL" : isAccessible.ToString());
			if (isAccessible == null) {
				return true;
			}
			if (isAccessible != null && (bool) isAccessible) {
				Settings.CurrentSiteId = site.Id;
				Settings.CurrentSiteName = site.Name;
				return true;
			}
			if(!(bool)isAccessible) {
				// Settings are changed only on the granted path, so the name shown here is still
				// the remembered site's name.
				var message = string.Format(AppResources.formatNoSitePermission, App.CurrentUser.DisplayName, Settings.CurrentSiteName);
				await DisplayAlert(AppResources.alert, message, AppResources.alertOk);
				ResetUser();
				return false;
			}
			return false;
		}

		/// <summary>
		/// Only the in-memory App fields are restored; a site id stored by AttemptAccessSite before
		/// a later check failed stays in Settings.
		/// </summary>
		private void ResetUser() {
			App.CurrentUser  = previousUser;
			App.CurrentAccessSites = previousSites;
		}
	}
}
