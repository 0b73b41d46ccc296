/*
 * Shows a head count's lines without editing. Each line is paired with the child it names from the
 * child list for the count's date, and the list is sorted by first name. The constructor starts
 * the load, and the VMHeadCountLine setter both stores the list and binds it to the list view.
 * Search then reads the full stored list and shows a filtered copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeadCountReadOnlyPage : ContentPage
    {
        private string actionName;
        private DateTime selectedDate;

        private IList<HeadCountLineViewModel> vmHeadCountLine;
        public IList<HeadCountLineViewModel> VMHeadCountLine
        {
            get { return this.vmHeadCountLine; }
            set
            {
                this.vmHeadCountLine = value;
                this.hcLineListView.ItemsSource = value;
            }
        }

        public HeadCountReadOnlyPage(string actionName, DateTime date, IList<HeadCountLineModel> vmLines)
        {
            InitializeComponent();
            this.selectedDate = date;
            this.actionName = actionName;
            Initialize(vmLines);
        }

        /// <summary>
        /// Lines load asynchronously after construction; until then VMHeadCountLine is null.
        /// </summary>
        private async void Initialize(IList<HeadCountLineModel> vmLines)
        {
            var children = await DataManager.Instance.GetChildList(selectedDate);
            var list = vmLines.Select(x =>
            {
                // A line whose ChildId matches no child gets a null child; the null-conditional
                // sort key keeps it from throwing and sorts such lines first.
                var child = children.Where(c => c.Id == x.ChildId).FirstOrDefault();
                return new HeadCountLineViewModel(x.HeadCountGuid, child, x);
            }).OrderBy(x => x.Child?.FirstName).ToList();
            this.VMHeadCountLine = list;
            // An empty count hides the list entirely.
            hcLineListView.IsVisible = list.Count() > 0 ? true : false;
        }
        private void ChildSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            var query = VMHeadCountLine;
            // Nothing to filter until the lines have loaded.
            if (query == null) return;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                this.hcLineListView.ItemsSource = query;
                return;
            }

            // Text is lowercased and split on single spaces, so "ann  lee" yields an empty word,
            // which Contains always matches.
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
    }
}
