/*
 * Shows the current site's roster for the picked date, with one list cell per staff member and one
 * row per roster entry, and lets staff clock in or out from those rows. RefreshAsync fetches the
 * roster through StaffBLL and turns it into StaffViewModel items that hold ClockInOutViewModel
 * rows. It runs each time the page appears and each time the date changes. Each cell builds its
 * grid in code when its binding context changes, and the search box filters the list that
 * RefreshAsync keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class ClockInOutPage : ContentPage, ILockable, IAsyncRefreshable
    {
        /// <summary>
        /// Full, unfiltered result of the last refresh that returned data; the search box filters
        /// this list, not the list view's current source.
        /// </summary>
        private IList<StaffViewModel> vmStaffs;

        public bool IsLockAllowed => true;

        public ClockInOutPage()
        {
            InitializeComponent();

            // Starts on today, and any later date change reloads the roster through
            // App.GlobalLayout.PreventMultiClicking, with the picker passed in.
            datePicker.SelectToday();
            datePicker.OnDateChanged = async (obj) =>
            {
                await App.GlobalLayout.PreventMultiClicking(datePicker, async () =>
                {
                    await RefreshAsync();
                });
            };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Reloads on every appearance, so coming back to this page shows fresh clocking
            // status.
            await RefreshAsync();
        }

        public async Task RefreshAsync()
        {
            // With no current site, or a reply without Data, the list keeps whatever it showed
            // before.
            if(App.CurrentSite != null)
            {
                var rosterData = await new StaffBLL().GetRoster(datePicker.SelectedDate, App.CurrentSite.Id);
                if(rosterData.Data != null)
                {
                    vmStaffs = rosterData.Data.Select(x =>
                    {
                        return new StaffViewModel(x)
                        {
                            ClockInOutViewModel = new System.Collections.ObjectModel.ObservableCollection<ClockInOutViewModel>(x.Rosters.Select(roster =>
                            {
                                return new ClockInOutViewModel(string.Format("{0} {1}", x.FirstName, x.LastName), roster);
                            }).ToList())
                        };
                    }).ToList();

                    staffListView.ItemsSource = vmStaffs;
                    // An empty roster hides the list rather than showing an empty one.
                    staffListView.IsVisible = vmStaffs.Count() > 0;
                }
            }
        }

        private void ClockInOut_BindingContextChanged(object sender, EventArgs e)
        {
            // Clocking is offered only for the site's current date; for past or future dates,
            // every status button gets its disabled style and no command.
            bool enabled = datePicker.SelectedDate.Equals(DateTimeCenter.GetSiteDate(Settings.CurrentSiteId));

            var stackLayout = (StackLayout)sender;
            var vm = stackLayout.BindingContext as StaffViewModel;

            // Clears the cell's old grid first so a reused cell never shows two grids; a cell whose
            // binding context was reset has nothing more to show.
            stackLayout.Children.Clear();
            if (vm == null) return;

            var grid = new Grid()
            {
                RowSpacing = 10,
                ColumnSpacing = 50,
                VerticalOptions = LayoutOptions.Center
            };

            // Column 0 takes the remaining width for the roster time and column 1 sizes to the
            // status button; one auto-height row is added per roster entry, so three entries give
            // rows 0 to 2.
            var colTime = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) };
            var colStatus = new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Auto) };

            grid.ColumnDefinitions.Add(colTime);
            grid.ColumnDefinitions.Add(colStatus);

            foreach (ClockInOutViewModel item in vm.ClockInOutViewModel)
            {
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = new GridLength(1, GridUnitType.Auto)
                });
            }

            var rowCounting = 0;
            foreach (ClockInOutViewModel item in vm.ClockInOutViewModel)
            {
                var lbRosterTime = new Label()
                {
                    Text = item.RosterTime,
                    Style = (Style)Application.Current.Resources["NormalFont"],
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };

                var btnClockInStatus = new Button()
                {
                    Style = enabled ? item.DisplayStatusStyle : item.DisplayDisabledStyle,
                    Text = item.DisplayStatus,
                    WidthRequest = 100,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };

                if (enabled)
                {
                    btnClockInStatus.CommandParameter = item;
                    // The roster entry travels as the command parameter, so each button runs its
                    // own entry's ClockInOutCommand.
                    btnClockInStatus.Command = new Command((obj) =>
                    {
                        (obj as ClockInOutViewModel).ClockInOutCommand.Execute(null);
                    });
                }

                grid.Children.Add(lbRosterTime, 0, rowCounting);
                grid.Children.Add(btnClockInStatus, 1, rowCounting);
                rowCounting++;
            }

            stackLayout.Children.Add(grid);
        }

        private void Staff_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if(staffListView.SelectedItem == null)
            {
                return;
            }

            (staffListView.SelectedItem as StaffViewModel).DislayEmergencyContactCommand.Execute(null);
            // Clearing the selection lets the same staff member be tapped again; the null
            // selection event this raises stops at the guard above.
            staffListView.SelectedItem = null;
        }

        private void Staff_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                staffListView.ItemsSource = vmStaffs;
            }
            else
            {
                // Every space-separated word must appear in the lower-cased display name, in any
                // order: "sm jo" matches "John Smith" and "jo x" does not.
                var words = e.NewTextValue.ToLower().Split(' ');
                staffListView.ItemsSource = vmStaffs.Where(x=> 
                {
                    var containAll = true;
                    foreach (var word in words)
                    {
                        containAll = containAll && x.DisplayName.ToLower().Contains(word);
                    }
                    return containAll;
                }).ToList();
            }
        }

        private async void ViewAllClicked(object sender, EventArgs e)
        {
            var page = new Version1.StaffClockingInfoPage();
            await App.Instance.MainPage.Navigation.PushAsync(page);
        }
    }
}
