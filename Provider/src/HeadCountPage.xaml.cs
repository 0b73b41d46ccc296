/*
 * Lists one side of a head count, either unaccounted or accounted children depending on
 * IsUnAccounted. Lines are paired with children loaded for the date and then filtered and sorted
 * by Refresh. Tapping marks a line accounted or undoes it. The absent icon opens a reason picker
 * that calls back into OnItemSelectedCallback, which stores the reason as the line's note and
 * marks it accounted. A text search narrows the current side by child name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeadCountPage : ContentPage, ISyncRefreshable, ISelectable<string>
    {
        private string actionName;
        private DateTime selectedDate;
        private bool isUnAccounted;

        /// <summary>
        /// Set before InitializeComponent, so bindings see the tab's side from the start.
        /// </summary>
        public bool IsUnAccounted
        {
            get { return isUnAccounted; }
            set
            {
                isUnAccounted = value;
                this.OnPropertyChanged("IsUnAccounted");
            }
        }

        /// <summary>
        /// Re-announced by Refresh, since it depends on isUnAccounted and has no setter of its own.
        /// </summary>
        public string NoDataMessage
        {
            get
            {
                if (isUnAccounted) return AppResources.NoMoreUnaccounted;
                return AppResources.NoMoreAccounted;
            }
        }

        private IList<HeadCountLineViewModel> vmHeadCountLine;

        /// <summary>
        /// The setter's unfiltered ItemsSource is replaced at once by Refresh with this tab's
        /// filtered list.
        /// </summary>
        public IList<HeadCountLineViewModel> VMHeadCountLine
        {
            get
            {
                return this.vmHeadCountLine;
            }
            set
            {
                this.vmHeadCountLine = value;
                this.hcLineListView.ItemsSource = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Recomputed on each read against the site's current date.
        /// </summary>
        public bool EnabledSigning
        {
            get
            {
                var baseBll = new BaseBLL();
                return baseBll.IsCurrentDate(selectedDate, Settings.CurrentSiteId);
            }
        }

        public async void OnTemperature(object sender, EventArgs e)
        {
            await App.GlobalLayout.PreventMultiClicking((FFImageLoading.Forms.CachedImage)sender, async () =>
            {
                var item = (HeadCountLineViewModel)((FFImageLoading.Forms.CachedImage)sender).BindingContext;
            });
        }

        /// <summary>
        /// Holds the value read by OnItemSelectedCallback as the absent line's note.
        /// </summary>
        public string ItemSelected
        {
            get;
            set;
        }

        /// <summary>
        /// Remembers which line the absent reason is for, because the choice arrives later through
        /// OnItemSelectedCallback.
        /// </summary>
        private HeadCountLineViewModel selectedAbsent;

        /// <summary>
        /// Initialize is async void, so the constructor returns before the lines load and
        /// VMHeadCountLine stays null until then.
        /// </summary>
        public HeadCountPage(string actionName, DateTime date, IList<HeadCountLineModel> vmLines, bool unaccounted)
        {
            this.IsUnAccounted = unaccounted;
            InitializeComponent();
            this.selectedDate = date;
            this.actionName = actionName;
            Initialize(vmLines);
        }

        private async void Initialize(IList<HeadCountLineModel> vmLines)
        {
            var children = await DataManager.Instance.GetChildList(selectedDate);
            this.VMHeadCountLine = vmLines.Select(x =>
            {
                // A line whose child is not in the list gets a null child.
                var child = children.Where(c => c.Id == x.ChildId).FirstOrDefault();
                return new HeadCountLineViewModel(x.HeadCountGuid, child, x);
            }).ToList();
            this.Refresh();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Clears the selection so rows never stay highlighted.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListView lv = (ListView)sender;
            lv.SelectedItem = null;
        }

        private async void HeadCount_Tapped(object sender, EventArgs e)
        {
            await App.GlobalLayout.PreventMultiClicking((Image)sender, async () =>
            {
                HeadCountLineViewModel vmLine = ((Image)sender).BindingContext as HeadCountLineViewModel;
                // Once marked accounted, the line drops out of the unaccounted tab's list on
                // Refresh.
                await vmLine.ToggleAccounted(true);
                this.Refresh();
            });
        }

        private async void OnUndo_Tapped(object sender, EventArgs e)
        {
            await App.GlobalLayout.PreventMultiClicking((Image)sender, async () =>
            {
                HeadCountLineViewModel vmLine = ((Image)sender).BindingContext as HeadCountLineViewModel;
                await vmLine.ToggleAccounted(false);
                this.Refresh();
            });
        }

        private async void Absent_Tapped(object sender, EventArgs e)
        {
            selectedAbsent = ((Image)sender).BindingContext as HeadCountLineViewModel;
            // Passes this page as the selection target, so the picker can set ItemSelected and
            // invoke the callback.
            var page = new SiteReferencePage(ReferenceType.GetAbsentReason(this.actionName), this);
            await Navigation.PushAsync(page);
        }

        public void Refresh()
        {
            // Each tab shows one side of IsAccounted, sorted by first name; a line without its
            // child sorts first.
            IList<HeadCountLineViewModel> headCountLine = this.VMHeadCountLine.Where(x => IsUnAccounted ? !x.HeadCountLine.IsAccounted : x.HeadCountLine.IsAccounted).OrderBy(x => x.Child?.FirstName).ToList();
            this.hcLineListView.ItemsSource = headCountLine;
            // Only the unaccounted tab hides its list when empty; the accounted tab always shows
            // it.
            hcLineListView.IsVisible = isUnAccounted ? headCountLine.Count() > 0 : true;
            this.OnPropertyChanged("NoDataMessage");
        }

        private void ChildSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Nothing to filter until the lines have loaded.
            if (this.VMHeadCountLine == null) return;
            // Search results keep VMHeadCountLine's order rather than Refresh's first-name order.
            var query = this.VMHeadCountLine.Where(x => IsUnAccounted ? !x.HeadCountLine.IsAccounted : x.HeadCountLine.IsAccounted);
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                this.hcLineListView.ItemsSource = query;
                return;
            }

            // Matching ignores case. Extra spaces yield empty words, which match every name.
            var words = e.NewTextValue.ToLower().Split(' ');
            this.hcLineListView.ItemsSource = query.Where(x =>
            {
                bool contain = true;
                foreach (var word in words)
                {
                    // Every word must match.
                    contain = contain && x.ChildName.ToLower().Contains(word);
                }
                return contain;
            }).ToList();
        }

        /// <summary>
        /// Sets the chosen reason as the note before marking the remembered line accounted. This
        /// relies on Absent_Tapped having set selectedAbsent first.
        /// </summary>
        public async Task OnItemSelectedCallback()
        {
            await App.GlobalLayout.PreventMultiClicking(null, async () =>
            {
                this.selectedAbsent.Note = this.ItemSelected;
                await this.selectedAbsent.ToggleAccounted(true);
                this.Refresh();
            });
        }
    }
}
