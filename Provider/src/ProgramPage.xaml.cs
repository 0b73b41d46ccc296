/*
 * Lists the programs for a chosen date, grouped, for the action passed to the constructor, and
 * opens a SignInOutTabPage for the tapped program. The list reloads through RefreshAsync when the
 * date picker reports a change, each time the page appears, and when the attendance status event
 * fires while the page is shown. The action string is both the page title and the switch key, so
 * only "Sign In" and "Sign Out" load anything.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class ProgramPage : ContentPage, ILockable, IAsyncRefreshable
    {

        /// <summary>
        /// Compared by exact text in RefreshAsync and OnProgramTapped; any other value leaves the
        /// list and the method id untouched.
        /// </summary>
        private string actionName;
        public bool IsLockAllowed
        {
            get
            {
                return true;
            }
        }

        public ProgramPage(string action)
        {
            App.CurrentDataStatus.AttendanceStatusVisibility = false;
            InitializeComponent();
            Title = action;
            actionName = action;

            // Assigned before SelectToday, so a date change reported by that call already has a
            // handler.
            datePicker.OnDateChanged = async (DateTime date) =>
            {
                await App.GlobalLayout.PreventMultiClicking(datePicker, async () =>
                {
                    await RefreshAsync();
                });
            };
            datePicker.SelectToday();

        }

        public async Task RefreshAsync()
        {
            switch (actionName)
            {
                case "Sign In":
                case "Sign Out":
                    ObservableCollection<GroupViewModel<ProgramViewModel>> list = await new ProgramBLL().GetGrouppedProgramByName(datePicker.SelectedDate, actionName);
                    programListView.ItemsSource = list;
                    // Hides the list when the query returns no groups.
                    programListView.IsVisible = list.Count > 0;
                    break;
            }
        }

        /// <summary>
        /// Resetting SelectedItem to null lets the same row be selected again and still count as a
        /// change.
        /// </summary>
        public void OnItemSelected(object sender, EventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        public async void OnProgramTapped(object sender, SelectedItemChangedEventArgs e)
        {
            View view = (View)sender;

            // The view stays disabled until the pushed page's PushAsync completes, so a second tap
            // in that time returns here.
            if (!view.IsEnabled) return;

            view.IsEnabled = false;

            ProgramViewModel model = e.SelectedItem as ProgramViewModel;

            // Stays -1 if the action matches neither case.
            int method = -1;
            switch (actionName)
            {
                case "Sign In": method = model.Model.SignInMethodId; break;
                case "Sign Out": method = model.Model.SignOutMethodId; break;

            }

            await Navigation.PushAsync(new SignInOutTabPage(model.Model, datePicker.SelectedDate, actionName, method));
            view.IsEnabled = true;
        }


        protected async override void OnAppearing()
        {
            AppLocker.Instance.IsLockable = true;
            // Subscribed here and removed in OnDisappearing, so repeated appearances never stack
            // handlers on the shared App.CurrentDataStatus.
            App.CurrentDataStatus.OnAttendanceStatusClicked += OnAttendanceStatusClicked;
            base.OnAppearing();
            await RefreshAsync();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.CurrentDataStatus.OnAttendanceStatusClicked -= OnAttendanceStatusClicked;
        }

        private async void OnAttendanceStatusClicked(object sender, EventArgs e)
        {
            // Hides the status indicator before reloading the list.
            App.CurrentDataStatus.AttendanceStatusVisibility = false;
            await RefreshAsync();
        }

    }
}
