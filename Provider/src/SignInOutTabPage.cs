/*
 * Tabbed container holding a SignInOutPage for the chosen action and a SignInOutDonePage for the
 * inverted action name. The current tab is reloaded when tabs change, when the container reappears
 * after being hidden, and when the app's attendance status is clicked. The container also decides
 * whether the app lock may engage and whether leaving requires a PIN. Both decisions depend on
 * MethodId being the signature method and on flags in Settings.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public class SignInOutTabPage : TabbedPage, ILockable
    {
        bool isBackground = false;

        /// <summary>
        /// Locking is allowed unless the method is signature and the current tab's action has its
        /// lock exception set. For example, a "Sign In Done" tab with IsSignInLockException on
        /// returns false.
        /// </summary>
        public bool IsLockAllowed
        {
            get
            {
                if (CurrentPage is SignInOutPage signInOutPage)
                {
                    if (signInOutPage.ActionName.Equals("Sign In") && MethodId == (int)SignInOutMethodEnum.Signature && Settings.IsSignInLockException)
                        return false;
                    if (signInOutPage.ActionName.Equals("Sign Out") && MethodId == (int)SignInOutMethodEnum.Signature && Settings.IsSignOutLockException)
                        return false;
                    return true;
                }

                if (CurrentPage is SignInOutDonePage donePage)
                {
                    if (donePage.ActionName.Equals("Sign In Done") && MethodId == (int)SignInOutMethodEnum.Signature && Settings.IsSignInLockException)
                        return false;
                    if (donePage.ActionName.Equals("Sign Out Done") && MethodId == (int)SignInOutMethodEnum.Signature && Settings.IsSignOutLockException)
                        return false;
                    return true;
                }

                return true;
            }
        }

        public int MethodId
        {
            get; private set;
        }

        public string Action
        {
            get;
            private set;
        }

        public DateTime SelectedDate
        {
            get; private set;
        }

        /// <summary>
        /// Each constructor mirrors one SignInOutPage variant and gives the done tab the same
        /// school and classroom filter.
        /// </summary>
        public SignInOutTabPage(ProgramModel programModel, DateTime selectedDate, string action, int methodId, int? schoolId = null)
        {
            Initialize(selectedDate, action, methodId);

            Children.Add(new SignInOutPage(programModel, selectedDate, action, methodId, schoolId));
            Children.Add(new SignInOutDonePage(programModel, selectedDate, ActionNameType.InvertActionName(action), schoolId));
        }

        public SignInOutTabPage(ProgramModel programModel, DateTime selectedDate, string action, int methodId, int schoolId, string classroom)
        {
            Initialize(selectedDate, action, methodId);

            Children.Add(new SignInOutPage(programModel, selectedDate, action, methodId, schoolId, classroom));
            Children.Add(new SignInOutDonePage(programModel, selectedDate, ActionNameType.InvertActionName(action), schoolId, classroom));
        }

        public SignInOutTabPage(ProgramModel programModel, DateTime selectedDate, string action, int methodId, int schoolId, bool allClassroom)
        {
            Initialize(selectedDate, action, methodId);

            Children.Add(new SignInOutPage(programModel, selectedDate, action, methodId, schoolId, allClassroom));
            Children.Add(new SignInOutDonePage(programModel, selectedDate, ActionNameType.InvertActionName(action), schoolId, allClassroom));
        }

        void Initialize(DateTime selectedDate, string action, int methodId)
        {
            Action = action;
            // For example "Sign In - " followed by the date in the current culture's short date
            // format.
            Title = string.Format("{0} - {1}", action, selectedDate.Date.ToString("d"));
            MethodId = methodId;
            SelectedDate = selectedDate;

            // The toolbar back button is hidden so that leaving goes through
            // OnNativeBackButtonPressed and its PIN check.
            NavigationPage.SetHasBackButton(this, false);
        }

        protected async override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();

            // The cast requires the newly current tab to implement IAsyncRefreshable.
            await ((IAsyncRefreshable)CurrentPage).RefreshAsync();
        }

        public async void OnNativeBackButtonPressed()
        {
            // A PIN is required only for the signature method, and only when the exit setting for
            // this action is on. The keypad can be cancelled, and the container is popped only
            // after a valid PIN.
            if (MethodId == (int)SignInOutMethodEnum.Signature && ((Action == "Sign In" && Settings.IsExitSignInPinRequired) || (Action == "Sign Out" && Settings.IsExitSignOutPinRequired)))
            {
                var keyPad = new KeyPadPage(App.CurrentUser.PinCode, false, KeyPadPage.UnLockType.UnlockApplication);
                keyPad.IsCancellable = true;
                keyPad.OnPinValid = async () =>
                {
                    await Navigation.PopAsync();
                };
                await Navigation.PushModalAsync(keyPad);
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // isBackground is set only in OnDisappearing, so the refresh here runs only when
            // returning, not on the first appearance.
            if (isBackground)
            {
                isBackground = false;
                await ((IAsyncRefreshable)CurrentPage).RefreshAsync();
            }

            // Subscribed here and removed in OnDisappearing, so the handler is attached only while
            // the container is shown.
            App.CurrentDataStatus.OnAttendanceStatusClicked += OnAttendanceStatusClicked;
        }

        protected override void OnDisappearing()
        {
            isBackground = true;
            base.OnDisappearing();

            App.CurrentDataStatus.OnAttendanceStatusClicked -= OnAttendanceStatusClicked;
        }

        async void OnAttendanceStatusClicked(object sender, EventArgs e)
        {
            // Hides the status indicator, then reloads whichever tab is current.
            App.CurrentDataStatus.AttendanceStatusVisibility = false;
            await ((IAsyncRefreshable)CurrentPage).RefreshAsync();
        }
    }
}
