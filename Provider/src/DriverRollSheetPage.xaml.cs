/*
 * Shows the schools for one pickup or drop-off sign-in or sign-out action on a chosen date,
 * grouped by program or by classroom, and opens either a school's details or a sign-in/out page
 * for a program or classroom. The action string given to the constructor sets the title, the
 * empty-state text, the grouping and which method id is passed on. RefreshAsync rebuilds the list
 * when the date changes, when the page appears, and when App.CurrentDataStatus raises its
 * attendance status event. That event handler is attached in OnAppearing and detached in
 * OnDisappearing, so a page that is no longer shown stops reloading.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriverRollSheetPage : ContentPage, ILockable, IAsyncRefreshable
    {
        /// <summary>
        /// The raw action text. OnProgramTapped compares it with four fixed strings, so its exact
        /// spelling and case matter.
        /// </summary>
        string actionName;
        /// <summary>
        /// A tap guard shared by every group's OnTapped command. While it is false, further taps
        /// return at once until the current navigation or alert finishes.
        /// </summary>
        bool isEnabled = true;

        public bool IsLockAllowed
        {
            get
            {
                return true;
            }

        }

        /// <summary>
        /// Chooses the empty-state text in two steps: first pickup or drop-off, then sign in or
        /// sign out. An action that fails either step gets an empty string.
        /// </summary>
        public string NoDataMessage
        {
            get
            {
                if (ActionNameType.IsPickupAction(actionName))
                {
                    if (ActionNameType.IsActionSignIn(actionName))
                    {
                        return AppResources.NoPickupGetOn;
                    }
                    else if (ActionNameType.IsActionSignOut(actionName))
                    {
                        return AppResources.NoPickupGetOff;
                    }
                }
                else if (ActionNameType.IsDropOffAction(actionName))
                {
                    if (ActionNameType.IsActionSignIn(actionName))
                    {
                        return AppResources.NoDropOffGetOn;
                    }
                    else if (ActionNameType.IsActionSignOut(actionName))
                    {
                        return AppResources.NoDropOffGetOff;
                    }
                }
                return string.Empty;
            }
        }

        public DriverRollSheetPage(string action)
        {
            actionName = action;
            InitializeComponent();
            this.Title = action;
            // Today is selected before the change handler is attached. The first load comes from
            // OnAppearing, not from this call.
            datePicker.SelectToday();
            datePicker.OnDateChanged = async (date) =>
            {
                await App.GlobalLayout.PreventMultiClicking(datePicker, async () =>
                {
                    await RefreshAsync();
                });
            };
        }

        public async Task RefreshAsync()
        {
            RollCallBLL rollCallBLL = new RollCallBLL();
            IList<GroupViewModel<SchoolModel>> result;
            // Grouping follows the display setting for the action's direction: a pickup action
            // uses PickupDisplayOption and a delivery action uses DropOffDisplayOption. Only the
            // Program option selects program grouping. Every other case, including an action that
            // is neither pickup nor delivery, falls back to classroom grouping.
            if ((rollCallBLL.GetActionTakenFrom(actionName) == RollCallBLL.ActionTakenFrom.Pickup && Settings.PickupDisplayOption.Equals(Settings.DriverDisplayOptionsEnum.Program)) ||
               (rollCallBLL.GetActionTakenFrom(actionName) == RollCallBLL.ActionTakenFrom.Delivery && Settings.DropOffDisplayOption.Equals(Settings.DriverDisplayOptionsEnum.Program)))
            {
                result = await new DriverBLL()
                    .GetGrouppedRollSheetByProgram(datePicker.SelectedDate, actionName);
            }
            else
            {
                result = await new DriverBLL()
                       .GetGrouppedRollSheetByClassroom(datePicker.SelectedDate, actionName);
            }
            // Each school group gets a View button. Its command opens SchoolDetailPage only when
            // HasFeederSchool confirms the school for the current site; otherwise it shows a
            // no-school alert.
            foreach (var item in result)
            {
                item.ButtonName = AppResources.labelView;
                item.HasButton = true;
                item.OnTapped = new Command(async obj =>
                {
                    if (!isEnabled)
                    {
                        return;
                    }
                    isEnabled = false;
                    if (obj is GroupViewModel<SchoolModel> view)
                    {
                        var bll = new SchoolBLL();
                        if (bll.HasFeederSchool(Settings.CurrentSiteId, view.Data.Id))
                        {
                            await Navigation.PushAsync(new SchoolDetailPage(view.Data.Id));
                        }
                        else
                        {
                            await DisplayAlert(AppResources.alert, AppResources.messageNoSchoolFound, AppResources.alertOk);
                        }
                    }
                    isEnabled = true;
                });
            }
            schoolListView.ItemsSource = result;
			// The empty-state view appears only when no groups came back.
			noData.IsVisible = result.Count <= 0;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the unsubscribe in OnDisappearing, so each visible period adds exactly
            // one handler.
            App.CurrentDataStatus.OnAttendanceStatusClicked += OnAttendanceStatusClicked;
            await RefreshAsync();
        }

        async void OnProgramTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped view's own IsEnabled flag guards against re-entry while a page is being
            // pushed.
            View view = (View)sender;
            if (view.IsEnabled == false)
            {
                return;
            }
            view.IsEnabled = false;
            var group = e.Group as GroupViewModel<SchoolModel>;
            var classroomViewModel = e.Item as ClassroomViewModel;
            // A program row supplies its own model. Any other row, such as a classroom row, uses
            // the group's first program, so the group must be present and hold at least one
            // program.
            var programModel = e.Item is ProgramViewModel programViewModel ? programViewModel.Model : group.Data.ProgramList[0];
            int methodId = -1;
            // Only these four exact names pick a method id. Any other action leaves methodId at
            // -1.
            switch (actionName)
            {
                case "Pickup Sign In":
                case "Drop Off Sign In":
                    methodId = programModel.SignInMethodId; 
                    break;
                case "Pickup Sign Out":
                case "Drop Off Sign Out":
                    methodId = programModel.SignOutMethodId; 
                    break;
            }

            // Three destinations: a specific classroom passes its name, an all-classroom row
            // passes the IsAllClassroom flag, and a program row passes neither.
            if (classroomViewModel != null)
            {
                if (!classroomViewModel.Model.IsAllClassroom)
                {
                    await Navigation.PushAsync(new SignInOutTabPage(programModel, datePicker.SelectedDate, actionName, methodId, group.Data.Id, classroomViewModel.Model.Name));
                }
                else
                {
                    await Navigation.PushAsync(new SignInOutTabPage(programModel, datePicker.SelectedDate, actionName, methodId, group.Data.Id, classroomViewModel.Model.IsAllClassroom));
                }
            }
            else
            {
                await Navigation.PushAsync(new SignInOutTabPage(programModel, datePicker.SelectedDate, actionName, methodId, group.Data.Id));
            }
            view.IsEnabled = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.CurrentDataStatus.OnAttendanceStatusClicked -= OnAttendanceStatusClicked;
        }

        async void OnAttendanceStatusClicked(object sender, EventArgs e)
        {
            // The status view is hidden before the reload so it does not stay visible while data
            // refreshes.
            App.CurrentDataStatus.AttendanceStatusVisibility = false;
            await RefreshAsync();
        }
    }
}
