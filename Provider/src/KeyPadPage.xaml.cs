/*
 * Modal PIN keypad that either checks an entered PIN against the one passed in or, in update mode,
 * submits it as the user's new PIN. KeyPadViewModel reports input through OnDetect to
 * OnDetectedPin. On success the page pops itself from the modal stack and then calls OnPinValid.
 * In UnlockApplication mode it shows the signed-in user and a switch-user link, blocks back and
 * cancel unless IsCancellable is set, and turns off AppLocker while visible.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KeyPadPage : ContentPage {
		/// <summary>
		/// PIN compared in VerifyPin; not consulted when IsUpdate is set.
		/// </summary>
		private string validPin;
		public Action OnPinValid { get; set; }
		public Action OnCancel { get; set; }
		public bool IsUpdate { get; set; }
		public bool IsCancellable { get; set; }

		private UnLockType lockType;
		public enum UnLockType {
			UnlockApplication,
			ValidationUserOnly
		}

		public KeyPadPage(string pinCode, bool isUpdate = false, UnLockType type = UnLockType.ValidationUserOnly) {
			validPin = pinCode;
			IsUpdate = isUpdate;
			this.lockType = type;
			
			InitializeComponent();
			var viewModel = new KeyPadViewModel();
			viewModel.OnDetect = OnDetectedPin;
			BindingContext = viewModel;

			if(type == UnLockType.UnlockApplication) {
				lblLoginAs.Text = string.Format(AppResources.titleLogginAs, App.CurrentUser.DisplayName);
				lblSwitch.IsVisible = true;
			} else {
				lblSwitch.IsVisible = false;
			}

			if (isUpdate) {
				lblMessage.Text = AppResources.titlePinSetup;
			}
		}

		/// <summary>
		/// IsEnabled doubles as a re-entry guard, so input arriving while an earlier PIN is still
		/// being handled is ignored. Nothing happens until at least four digits are entered. A
		/// wrong PIN or a failed update clears the input and shows a toast.
		/// </summary>
		public async void OnDetectedPin(string pin) {
			if (!this.IsEnabled) return;
			this.IsEnabled = false;
			if (pin.Length >= 4) {
				if (string.IsNullOrEmpty(pin) || pin.Length < 4) {
					((KeyPadViewModel)BindingContext).ClearInput();
					ToastUtil.ShowError(AppResources.errorDigitRequired);
					this.IsEnabled = true;
					return;
				}

				var isSuccess = false;
				if (IsUpdate) {
					isSuccess = await SubmitPin(pin);
					if (isSuccess == false) {
						((KeyPadViewModel)BindingContext).ClearInput();
						ToastUtil.ShowError(AppResources.errorUpdatePin);
						this.IsEnabled = true;
						return;
					}
				} else {
					isSuccess = VerifyPin(pin);
					if (isSuccess == false) {
						((KeyPadViewModel)BindingContext).ClearInput();
						ToastUtil.ShowError(AppResources.errorWrongPin);
						this.IsEnabled = true;
						return;
					}
				}

				if (isSuccess) {
					// Pops only when a modal is on the stack, and OnPinValid runs either way.
					if (this.Navigation.ModalStack.Count > 0) {
						await this.Navigation.PopModalAsync();
					}
					this.OnPinValid?.Invoke();
				}
			}
			this.IsEnabled = true;
		}

		public async void OnCancelButtonClicked(object sender, EventArgs e) {
			if (!this.IsEnabled) return;
			this.IsEnabled = false;
			// Cancel closes the page in validation mode, or in app-lock mode only when
			// IsCancellable is set. A locked app instead shows a toast naming the current user.
			if (lockType == UnLockType.ValidationUserOnly || IsCancellable) {
				await this.Navigation.PopModalAsync();
				this.OnCancel?.Invoke();
			} 
			if(lockType == UnLockType.UnlockApplication && !IsCancellable) {
				ToastUtil.ShowError(string.Format(AppResources.errorTimeoutLockHeading, App.CurrentUser.DisplayName));
			}
			this.IsEnabled = true;
		}
		

		/// <summary>
		/// Saves the new PIN locally only after the server accepts it, so the local and remote PINs
		/// stay in step.
		/// </summary>
		private async Task<bool> SubmitPin(string pinCode) {
			var bll = new UserBLL();
			var result = await bll.RemoteUpdatePinCode(pinCode);
			if (result) {
				App.CurrentUser.PinCode = pinCode;
				App.DB.SaveOrUpdate(App.CurrentUser.AppUser);
			}
			return result;
		}

		private bool VerifyPin(string pinCode) {
			return validPin == pinCode;
		}

		/// <summary>
		/// Dims the label for 200 ms as tap feedback, then replaces the whole navigation root with
		/// the user list.
		/// </summary>
		private async void OnSwitchUser_Tapped(object sender, EventArgs e) {
			lblSwitch.Opacity = 0.5;
			await Task.Delay(200);
			lblSwitch.Opacity = 1;
			Application.Current.MainPage = new NavigationPage(new UserListPage());
		}


		/// <summary>
		/// Turns off auto-lock while the lock screen is visible; OnDisappearing turns it back on.
		/// </summary>
		protected override void OnAppearing() {
			base.OnAppearing();
			if (lockType == UnLockType.UnlockApplication) {
				AppLocker.Instance.IsLockable = false;	
			}
		}

		protected override void OnDisappearing() {
			base.OnDisappearing();
			if (lockType == UnLockType.UnlockApplication) {
				AppLocker.Instance.IsLockable = true;
			}
		}

		protected override bool OnBackButtonPressed() {
			// The app-lock screen keeps hardware back, as it cannot be dismissed unless
			// IsCancellable is set; elsewhere returning false lets the platform handle it.
			return lockType == UnLockType.UnlockApplication && !IsCancellable;
		}
	}
}
