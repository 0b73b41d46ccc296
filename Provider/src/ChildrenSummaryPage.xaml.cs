/*
 * Lists children's daily summaries for one program and date, using a phone or tablet item
 * template. Users can apply a quick-search filter chosen from an action sheet and run free-text
 * search over the loaded list. RefreshAsync reloads the list from DailySummaryBLL each time the
 * page appears and after each filter change. It keeps the result in childrenSummaries, which text
 * search narrows without reloading. Selecting a child loads that child's summary and pushes a
 * ChildDetailPopup.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildrenSummaryPage : ContentPage, IAsyncRefreshable, ILockable
    {
        private ObservableCollection<ChildSummaryViewModel> childrenSummaries;
        /// <summary>
        /// Starts as Clear and changes only through the Filter setter.
        /// </summary>
        private DailySummaryBLL.Filter filterSummary;
        public bool IsLockAllowed => true;

        public DailySummaryHolderPage.DateToShow Date
        {
            get;
            set;
        }

        public ProgramModel Model
        {
            get;
            set;
        }

        public ICommand OnFilter
        {
            get
            {
                return new Command(async obj =>
                {
                    DailySummaryBLL bll = new DailySummaryBLL();
                    // A null or empty choice leaves the filter as it was, but the list is reloaded
                    // in every case.
                    Filter = await DisplayActionSheet(AppResources.labelSelectFilter, AppResources.alertCancel, null, bll.Filters);
                    await RefreshAsync();
                });
            }
        }

        public string Filter
        {
            get
            {
                DailySummaryBLL bll = new DailySummaryBLL();
                // The getter turns the current enum value back into its label and wraps it in the
                // quick-search format for display.
                return String.Format(AppResources.formatQuickSearch, bll.GetFilter(filterSummary));
            }
            set
            {
                if (!String.IsNullOrEmpty(value))
                {
                    DailySummaryBLL bll = new DailySummaryBLL();
                    filterSummary = bll.GetFilter(value);
                    OnPropertyChanged("Filter");
                }
            }
        }

        private String notificationName = "SMS";

        public ChildrenSummaryPage(DailySummaryHolderPage.DateToShow datePicked, ProgramModel model)
        {
            filterSummary = DailySummaryBLL.Filter.Clear;
            Model = model;
            InitializeComponent();
            Date = datePicked;
            LoadDataTemplateBaseOnDevice();
        }

        private void LoadDataTemplateBaseOnDevice()
        {
            // Only phone and tablet idioms pick a template; on any other idiom ItemTemplate is
            // left as it is.
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                childListView.ItemTemplate = (DataTemplate)Resources["phoneTemplate"];
            }
            else if (Xamarin.Forms.Device.Idiom == TargetIdiom.Tablet)
            {
                childListView.ItemTemplate = (DataTemplate)Resources["tabletTemplate"];
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await RefreshAsync();
        }

        public async Task RefreshAsync()
        {
            // Clearing the source first leaves the list empty while the reload runs.
            childListView.ItemsSource = null;
            await App.GlobalLayout.PreventMultiClicking(null, async () =>
                {
                    // With no program given, a new ProgramModel carrying the all-programs ID is
                    // used and kept in Model for later refreshes.
                    if (Model == null)
                    {
                        Model = new ProgramModel();
                        Model.Id = ProgramModel.ALLPROGRAMS_ID;
                    }
                    childrenSummaries = await new DailySummaryBLL().GetChildrenSummary(Model, Date.CurrentDate, filterSummary);
                    childListView.ItemsSource = childrenSummaries;
                });
        }

        void ChildSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (String.IsNullOrEmpty(e.NewTextValue))
            {
                childListView.ItemsSource = childrenSummaries;
            }
            else
            {
                // The text is lowercased and split on single spaces, so "ann room" gives the words
                // "ann" and "room". A double space yields an empty word, which Contains matches in
                // every name.
                string[] words = e.NewTextValue.ToLower().Split(' ');

                childListView.ItemsSource = new ObservableCollection<ChildSummaryViewModel>(
                    childrenSummaries.Where(x =>
                    {
                        // Example: a child named Anna in classroom Room 2 matches "ann room",
                        // because "ann" is in the name and "room" is in the classroom. A child
                        // with a null classroom can match only through the name.
                        bool isMatch = true;
                        // Every word must match the name or the classroom.
                        foreach (var word in words)
                        {
                            isMatch = isMatch && (x.Name.ToLower().Contains(word)
                                || (x.Classroom != null && x.Classroom.ToLower().Contains(word)));
                        }
                        return isMatch;
                    }).ToList());
            }
        }

        async void Handle_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this handler again with no selection, and
            // this check ends that second call.
            if (childListView.SelectedItem == null)
            {
                return;
            }

            var selected = e.SelectedItem as ChildSummaryViewModel;

            // The detail page gets a freshly loaded summary from GetChildSummary rather than the
            // list item, and First takes the first result.
            var childSummaryPopup = new ChildDetailPopup(new DailySummaryBLL().GetChildSummary(selected.ChildModel.Id, Model, Date.CurrentDate).First());
            await Navigation.PushAsync(childSummaryPopup);
            childListView.SelectedItem = null;
        }

        private async Task ShowNotification(string actionName, SmsNotification.Type type)
        {
            var notiChildList = await DataManager.Instance.GetChildByRequirement(Model, Date.CurrentDate, actionName, null, false, false, null);
            if (notiChildList != null && notiChildList.Count > 0)
            {
                ChildListModel smsModel = new ChildListModel(notiChildList.Select(x => new RollCallViewModel(x, actionName)).ToList());
                var page = new SmsNotificationPage(type, smsModel.Models.Select(x => x.Child).ToList());
                await Navigation.PushAsync(page);
            }
        }
    }
}
