/*
 * Shows the head counts recorded for the date in datePicker. Device records from
 * HeadCountBLL.GetList are shown at once, and server records from Download are appended once it
 * finishes. The last downloaded result is kept in rawData, so a later refresh for the same date
 * skips the download unless something has marked the cache dirty. Refresh runs on appearing, on
 * every date change and whenever App.CurrentDataStatus reports completion. The page is subscribed
 * only between OnAppearing and OnDisappearing. The view-only constructor takes a shared DateToShow
 * whose date is read on appearing and written back on disappearing; in that mode no add button
 * appears.
 */
using Plugin.Connectivity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeadCountHistoryPage : ContentPage, ILockable, IAutoUploadable
    {
        /// <summary>
        /// Cache of the most recent download-backed refresh. It is a struct held in a field, so its
        /// properties are changed in place through this.rawData.
        /// </summary>
        private struct RawData<T>
        {
            public DateTime Date { get; set; }

            public IList<T> ModelList { get; set; }

            public bool IsDirty { get; set; }

            /// <summary>
            /// A new cache starts dirty, so the first Refresh always downloads.
            /// </summary>
            public RawData(DateTime dateTime, IList<T> modelList)
            {
                this.Date = dateTime;
                this.ModelList = modelList;
                this.IsDirty = true;
            }

            /// <summary>
            /// True for both a null list and an empty one.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    if (this.ModelList == null) return true;
                    return this.ModelList.Count() <= 0 ? true : false;
                }
            }
        }
        private bool isViewOnly;
        /// <summary>
        /// Set only by the view-only constructor; when non-null it supplies the date on appearing
        /// and receives the picked date on disappearing.
        /// </summary>
        private DailySummaryHolderPage.DateToShow dailySummaryData;
        private string actionName;
        private RawData<HeadCountModel> rawData;
        /// <summary>
        /// Null until InsertToolBarItem first finds the picker on the site's current date.
        /// </summary>
        private ToolbarItem addHeadCountItem;
        public bool IsViewOnly
        {
            get { return isViewOnly; }
            set
            {
                isViewOnly = value;
                this.OnPropertyChanged("IsViewOnly");
            }
        }

        public bool IsHeadCountAllow
        {
            get { return false; }
        }

        public bool IsLockAllowed
        {
            get { return true; }
        }

        public HeadCountHistoryPage(string actionName)
        {
            Initialize(actionName);
        }

        /// <summary>
        /// The date holder is stored before Initialize so OnAppearing can read it.
        /// </summary>
        public HeadCountHistoryPage(string actionName, DailySummaryHolderPage.DateToShow dailySummaryData)
        {
            this.dailySummaryData = dailySummaryData;
            Initialize(actionName, true);
        }

        private void Initialize(string actionName, bool isViewOnly = false)
        {
            this.IsViewOnly = isViewOnly;
            this.actionName = actionName;
            // Must run before any use of datePicker, hcListView, loading or headcountLayout, which
            // it creates.
            InitializeComponent();
            datePicker.SelectToday();
            // The handler is attached after SelectToday, so the initial selection does not run it.
            datePicker.OnDateChanged = async selectedDate =>
            {
                this.InsertToolBarItem();
                await this.Refresh(datePicker);
            };
            // Starts with a null list and IsDirty true, so the first refresh downloads for today.
            this.rawData = new RawData<HeadCountModel>(datePicker.SelectedDate, null);
            this.InsertToolBarItem();
        }

        /// <summary>
        /// Works as a toggle: any call while the button is shown removes it, and a call while it is
        /// absent adds it only if the picker is on the site's current date. Example: moving from
        /// the site date to the day before removes it, and moving back adds a new one.
        /// </summary>
        private void InsertToolBarItem()
        {
            if (IsViewOnly) return;
            if (this.ToolbarItems.Contains(this.addHeadCountItem))
            {
                this.ToolbarItems.Remove(this.addHeadCountItem);
                return;
            }
            else if (this.datePicker.SelectedDate.Equals(DateTimeCenter.GetSiteDate(Settings.CurrentSiteId)) && !this.ToolbarItems.Contains(this.addHeadCountItem))
            {
                // Marks the cache dirty before pushing, so the refresh on returning downloads
                // again and picks up the new count.
                this.addHeadCountItem = new ToolbarItem(AppResources.controlAdd, null, async () => { this.rawData.IsDirty = true; var headCountPage = new NewHeadCountPage(DateTimeCenter.GetSiteDate(Settings.CurrentSiteId), this.actionName); await this.Navigation.PushAsync(headCountPage); });
                this.ToolbarItems.Add(this.addHeadCountItem);
            }
        }

        /// <summary>
        /// Fills the list in two passes. Device records are shown immediately, and then, if the
        /// cache is for another date or dirty, the server records are downloaded and appended.
        /// Example: after a successful load for today, a second call for today takes the else
        /// branch with no download.
        /// </summary>
        private async Task Refresh(View view)
        {
            var selectedDate = this.datePicker.SelectedDate;
            var hcBLL = new HeadCountBLL();
            // Shown first so the list is never blank while the download is pending.
            var localHeadCounts = hcBLL.GetList(this.actionName, selectedDate, Settings.CurrentSiteId).ToList();
            this.hcListView.ItemsSource = localHeadCounts.OrderByDescending(x => x.HeadCountOn).Select(x => new HeadCountViewModel(x));
           
            if (!selectedDate.Equals(this.rawData.Date) || this.rawData.IsDirty)
            {
                // The spinner is shown only around a download.
                this.loading.IsVisible = true;
                var serverResult = await hcBLL.Download(actionName, datePicker.SelectedDate);
                if (!serverResult.IsSuccess)
                {
                    // Download errors are shown only for dates other than the site's current date.
                    if (!datePicker.SelectedDate.Date.Equals(DateTimeCenter.GetSiteDate(Settings.CurrentSiteId).Date))
                    {
                        ToastUtil.ShowError(serverResult.ErrorMessage);
                    }
                }
                // The picker may have moved during the await; if so, the result is discarded and
                // the cache keeps its old date.
                if (selectedDate.Equals(datePicker.SelectedDate))
                {
                    // Device records are read again after the await, and the server records are
                    // appended to them.
                    var oldHeadCounts = hcBLL.GetList(this.actionName, selectedDate, Settings.CurrentSiteId).ToList();
                    if (serverResult.IsSuccess)
                        oldHeadCounts.AddRange(serverResult.Data);
                    //old record + new record
                    this.hcListView.ItemsSource = oldHeadCounts.OrderByDescending(x => x.HeadCountOn).Select(x => new HeadCountViewModel(x));

                    this.rawData.Date = selectedDate;
                    this.rawData.ModelList = oldHeadCounts;
                    // A failed download leaves the cache dirty, so the next refresh downloads again.
                    this.rawData.IsDirty = !serverResult.IsSuccess;
                }
                // Visibility follows the cache, so after a discarded download it reflects the
                // previous date's data.
                this.headcountLayout.IsVisible = !this.rawData.IsEmpty;
                this.loading.IsVisible = false;
            }
            else
            {
                // Cache is current: device records plus the cached server counts (Id > 0) are shown
                // together; the cache's own device records would show them twice.
                if (selectedDate.Equals(this.rawData.Date) && this.rawData.ModelList != null)
                {
                    localHeadCounts.AddRange(rawData.ModelList.Where(x => x.Id > 0));
                    this.hcListView.ItemsSource = localHeadCounts.OrderByDescending(x => x.HeadCountOn).Select(x => new HeadCountViewModel(x));

                    // Nothing from the server was fetched here, yet the cache is marked clean
                    // again.
                    this.rawData.IsDirty = false;
                }
                this.headcountLayout.IsVisible = !this.rawData.IsEmpty;
            }
        }

        /// <summary>
        /// async void because the override must return void; exceptions from Refresh are not
        /// awaited by the caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            App.CurrentDataStatus.OnComplete += AllDataUploaded;
            if (this.dailySummaryData == null)
            {
                await this.Refresh(datePicker);
            }
            else
            {
                // Restores the date held by the daily summary before loading.
                this.datePicker.SelectedDate = this.dailySummaryData.CurrentDate;
                await this.Refresh(datePicker);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Paired with the += in OnAppearing so the handler neither runs while hidden nor is
            // added twice.
            App.CurrentDataStatus.OnComplete -= AllDataUploaded;
            if (this.dailySummaryData != null)
            {
                // Hands the picked date back to the shared holder for the next page that reads it.
                this.dailySummaryData.CurrentDate = datePicker.SelectedDate;
            }
        }

        /// <summary>
        /// The event may arrive off the UI thread, so the refresh is marshalled to the main thread.
        /// The cache is marked dirty so the refresh downloads.
        /// </summary>
        protected void AllDataUploaded(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                this.rawData.IsDirty = true;
                await this.Refresh(datePicker);
            });
        }

        private async void HeadCountLine_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with null, which this guard
            // ignores.
            if (hcListView.SelectedItem == null) return;
            await App.GlobalLayout.PreventMultiClicking((ListView)sender, async () =>
            {
                HeadCountViewModel item = e.SelectedItem as HeadCountViewModel;
                // Records with Id > 0 load their lines from the server; the others use the lines
                // stored on the device.
                if (item.HeadCount.Id > 0)
                {
                    await this.NavigateBasedOnServerHeadCount(item);
                }
                else
                {
                    await this.NavigateBasedOnNewHeadCount(item);
                }
            });
            hcListView.SelectedItem = null;
        }

        /// <summary>
        /// Fetches lines by the head count's Guid. On failure it shows the error and stays on this
        /// page. Either target page is pushed with the cache marked dirty, so returning reloads
        /// from the server.
        /// </summary>
        private async Task NavigateBasedOnServerHeadCount(HeadCountViewModel model)
        {
            var headcountLineBll = new HeadCountLineBLL();
            var result = await headcountLineBll.Download(model.HeadCount.Guid);
            if (result.IsSuccess)
            {
                if (!IsViewOnly)
                {
                    var page = new Provider.Version1.HeadCountTabPage(actionName, datePicker.SelectedDate, model.HeadCount.Id, model.HeadCount.Guid, result.Data);
                    this.rawData.IsDirty = true;
                    await Navigation.PushAsync(page);

                }
                else
                {
                    var page = new HeadCountReadOnlyPage (actionName, datePicker.SelectedDate, result.Data);
                    this.rawData.IsDirty = true;
                    await Navigation.PushAsync(page);
                }
            }
            else
            {
                ToastUtil.ShowError(result.ErrorMessage);
            }
        }

        /// <summary>
        /// Reads the lines from the device synchronously, so there is no failure path. The cache is
        /// still marked dirty before leaving.
        /// </summary>
        private async Task NavigateBasedOnNewHeadCount(HeadCountViewModel model)
        {
            var headcountLineBll = new HeadCountLineBLL();
            var result = headcountLineBll.GetList(model.HeadCount.Guid);
            if (!IsViewOnly)
            {
                var page = new Provider.Version1.HeadCountTabPage(actionName, datePicker.SelectedDate, model.HeadCount.Id, model.HeadCount.Guid, result);
                this.rawData.IsDirty = true;
                await Navigation.PushAsync(page);
            }
            else
            {
                var page = new HeadCountReadOnlyPage(actionName, datePicker.SelectedDate, result);
                this.rawData.IsDirty = true;
                await Navigation.PushAsync(page);
            }
        }
    }
}
