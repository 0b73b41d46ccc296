/*
 * Drives an inactivity lock. One shared instance runs a one-second repeating timer that calls
 * App.Instance.TimerExecute and counts timeLeft down from Settings.LockTimeout. When the count
 * reaches zero and IsLockable is set, OnElapsedAction runs; by default that pushes a modal
 * KeyPadPage for the current user's PIN. Otherwise the count restarts. ResetTimer restarts the
 * countdown, and LockScreen tries to show the pad at once.
 */
using System;
using Xamarin.Forms;

namespace Provider
{
    public class AppLocker
    {
        private static AppLocker locker;

        #region Public Properties

        public bool IsLockable { get; set; }
        public Action OnElapsedAction { get; set; }

        /// <summary>
        /// Lazily creates the single instance on first read and returns that same instance after
        /// that.
        /// </summary>
        public static AppLocker Instance => locker = locker ?? new AppLocker();

        #endregion

        #region Private Properties
        /// <summary>
        /// Seconds left before locking. This can go below zero, because each tick decrements it
        /// even after the action has run.
        /// </summary>
        private int timeLeft;
        #endregion

        #region Constructors

        private AppLocker()
        {
            OnElapsedAction = OnLockableScreen;
            ResetTimer();
        }

        #endregion

        #region Public methods

        public void StartTimer()
        {
            // Returning true keeps the timer repeating, and each call to StartTimer starts another
            // timer. Example: with LockTimeout 60, timeLeft starts at 60, and the action first
            // fires on the 61st tick. It then fires again on every later tick until ResetTimer is
            // called.
            Device.StartTimer(new TimeSpan(0, 0, 0, 1), () => {

                App.Instance.TimerExecute();

                if (timeLeft <= 0)
                {
                    if (IsLockable)
                    {
                        OnElapsedAction?.Invoke();
                    }
                    else
                    {
                        // When locking is off, the count restarts rather than going negative, so
                        // the lock does not fire the moment IsLockable becomes true.
                        ResetTimer();
                    }
                }
                timeLeft--;
                return true;
            });
        }

        public void ResetTimer()
            => timeLeft = Settings.LockTimeout;

        public void LockScreen()
            => OnLockableScreen();

        #endregion

        #region Private methods

        void OnLockableScreen()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var currentPage = Application.Current.MainPage;
                if (!GetLockable(currentPage))
                    return;

                // A LockTimeout of -1 blocks the pad here, even though the timer still elapses and
                // keeps calling this method.
                if (App.CurrentUser != null && Settings.LockTimeout > -1)
                {
                    var keyPadPage = new KeyPadPage(App.CurrentUser.PinCode, false, KeyPadPage.UnLockType.UnlockApplication);
                    await Application.Current.MainPage.Navigation.PushModalAsync(keyPadPage);
                }
            });
        }

        /// <summary>
        /// Returns false if a KeyPadPage is already on the modal stack, so repeated ticks do not
        /// stack pads. Otherwise the main page, or a NavigationPage's current page, must implement
        /// ILockable and report IsLockAllowed. Any other page type returns false.
        /// </summary>
        private bool GetLockable(Page currentPage)
        {
            foreach (var page in Application.Current.MainPage.Navigation.ModalStack)
            {
                if (page is KeyPadPage)
                    return false;
            }

            if (currentPage is ILockable)
                return ((ILockable)currentPage).IsLockAllowed;
            else if (currentPage is NavigationPage)
            {
                var navigationPage = (NavigationPage)currentPage;
                if (navigationPage.CurrentPage is ILockable)
                    return ((ILockable)navigationPage.CurrentPage).IsLockAllowed;
            }
            return false;
        }

        #endregion
    }
}
