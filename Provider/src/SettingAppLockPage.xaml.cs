/*
 * Lets the user choose how long the app waits before locking and whether sign-in and sign-out are
 * exceptions to the lock. Each timeout cell tap stores an AppLockTime in Settings, restarts the
 * AppLocker timer, notifies OnTimeoutSet, and refreshes which of six check images is visible.
 * Choosing Disable forces both exception switches on, stores that, and disables them until another
 * timeout is picked.
 */
using System;

using Xamarin.Forms;

namespace Provider
{
    public partial class SettingAppLockPage : ContentPage, ILockable
    {
        public bool IsLockAllowed { get => true; }

        public IActionResult OnTimeoutSet { get; set; }

        public SettingAppLockPage()
        {
            InitializeComponent();

            //Initialize switch status
            this.signInSwitch.On = Settings.IsSignInLockException;
            this.signOutSwitch.On = Settings.IsSignOutLockException;

            // Shows the check image for the stored timeout when the page opens.
            UITimeSelectionUpdate();
        }

        /// <summary>
        /// The sender must be a ViewCell. If it is not one of the six timeout cells, the stored
        /// timeout stays unchanged but the timer is still reset and the display refreshed.
        /// </summary>
        private void Timeout_Tapped(Object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;

            if (cell.Equals(Time1)) { Settings.LockTimeout = AppLockTime.ThirtySeconds; }
            else if (cell.Equals(Time2)) { Settings.LockTimeout = AppLockTime.OneMinutes; }
            else if (cell.Equals(Time3)) { Settings.LockTimeout = AppLockTime.ThreeMinutes; }
            else if (cell.Equals(Time4)) { Settings.LockTimeout = AppLockTime.TenMinutes; }
            else if (cell.Equals(Time5)) { Settings.LockTimeout = AppLockTime.FifteenMinutes; }
            else if (cell.Equals(Time6)) { Settings.LockTimeout = AppLockTime.Disable; }

            // The timer restarts only after the new timeout has been stored.
            AppLocker.Instance.ResetTimer();

            // OnTimeoutSet must be assigned before any cell is tapped; it receives this page and a
            // null result.
            OnTimeoutSet.OnActionResult<String>(this, null);

            // Any real timeout re-enables both switches but keeps their current values.
            if (Settings.LockTimeout != AppLockTime.Disable) {
                this.signInSwitch.IsEnabled = true;
                this.signOutSwitch.IsEnabled = true;
            } else
            {
                //Disable switches
                this.signInSwitch.On = true;
                this.signOutSwitch.On = true;
                this.signInSwitch.IsEnabled = false;
                this.signOutSwitch.IsEnabled = false;

                // Writes the forced values to Settings directly, so choosing Disable stores both
                // exceptions as true.
                Settings.IsSignInLockException = this.signInSwitch.On;
                Settings.IsSignOutLockException = this.signOutSwitch.On;
            }

            UITimeSelectionUpdate();
        }

        /// <summary>
        /// Stores a switch change in the matching setting, comparing the sender with the two switch
        /// cells.
        /// </summary>
        private void SignInOutLock_OnChanged(Object sender, ToggledEventArgs e)
        {
            var control = sender as SwitchCell;
            
            if(control.Equals(this.signInSwitch) )
            {
                Settings.IsSignInLockException = e.Value;
            } else if (control.Equals(this.signOutSwitch))
            {
                Settings.IsSignOutLockException = e.Value;
            }
        }

        /// <summary>
        /// Each case passes exactly one true, so exactly one check image shows.
        /// </summary>
        private void UITimeSelectionUpdate()
        {
            switch (Settings.LockTimeout)
            {
                case AppLockTime.ThirtySeconds:
                    UpdateVisibility(true, false, false, false, false, false);
                    break;
                case AppLockTime.OneMinutes:
                    UpdateVisibility(false, true, false, false, false, false);
                    break;
                case AppLockTime.ThreeMinutes:
                    UpdateVisibility(false, false, true, false, false, false);
                    break;
                case AppLockTime.TenMinutes:
                    UpdateVisibility(false, false, false, true, false, false);
                    break;
                case AppLockTime.FifteenMinutes:
                    UpdateVisibility(false, false, false, false, true, false);
                    break;
                case AppLockTime.Disable:
                    UpdateVisibility(false, false, false, false, false, true);
                    break;
                // An unrecognized timeout value leaves the images as they were.
                default:
                    break;
            }
        }

        private void UpdateVisibility(Boolean time1, Boolean time2, Boolean time3, Boolean time4, Boolean time5 , Boolean time6)
        {
            this.imgTime1.IsVisible = time1;
            this.imgTime2.IsVisible = time2;
            this.imgTime3.IsVisible = time3;
            this.imgTime4.IsVisible = time4;
            this.imgTime5.IsVisible = time5;
            this.imgTime6.IsVisible = time6;
        }
    }
}
