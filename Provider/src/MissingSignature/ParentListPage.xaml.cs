/*
 * Lists the current site's parents with missing signatures, narrows the list as the user types in
 * a search box, and opens an attendance list for a tapped parent. Refresh loads the parents
 * through ParentBLL into parentList, and the search handler always filters from that stored list.
 * The attendance page is handed this page as its ActionResult, so a ParentModel reported back
 * through OnActionResult triggers a reload.
 */
using Provider.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Provider.MissingSignature
{
    public partial class ParentListPage : ContentPage, IActionResult, ILockable
    {
        /// <summary>
        /// Full, unfiltered list from the last Refresh; search results are built from it and never
        /// replace it.
        /// </summary>
        IList<ParentModel> parentList;

        public bool IsLockAllowed => true;

        public ParentListPage()
        {
            InitializeComponent();
            Refresh();
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps that leave no row selected are ignored.
            if (parentListView.SelectedItem != null)
            {
                // The work runs through PreventMultiClicking on the tapped ListView, and
                // attendances are loaded before the page is pushed.
                await App.GlobalLayout.PreventMultiClicking(sender as ListView, async () =>
                {
                    var attendacePage = new AttendanceListPage(e.Item as ParentModel);
                    attendacePage.ActionResult = this;
                    attendacePage.LoadAttendances();
                    App.GlobalLayout.IsLoading = false;
                    await Navigation.PushAsync(attendacePage);
                    // Clearing the selection lets the same parent be tapped again after returning.
                    parentListView.SelectedItem = null;
                });
            }
        }

        public void OnActionResult<T>(object caller, T result)
        {
            // Only a ParentModel result from the attendance page causes a reload; other callers
            // and results are ignored.
            if (caller is AttendanceListPage && result is ParentModel)
            {
                Refresh();
            }
        }

        void ParentSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty search restores the full list.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                parentListView.ItemsSource = parentList;
            }
            else
            {
                // Every space-separated word must appear in DisplayName, case-insensitively and in
                // any order; for example, "ann sm" matches "Smith, Anne". A doubled space yields
                // an empty word, which matches any name.
                var words = e.NewTextValue.ToLower().Split(' ');
                parentListView.ItemsSource = parentList.Where(x =>
                {
                    bool isMatch = true;
                    foreach (var word in words)
                    {
                        isMatch = isMatch && x.DisplayName.ToLower().Contains(word);
                    }
                    return isMatch;
                }).ToList();
            }
        }

        void Refresh()
        {
            ParentBLL parentBLL = new ParentBLL();
            parentList = parentBLL.GetAllParentWithMissingSignature(App.CurrentSite.Id);
            parentListView.ItemsSource = parentList;
            // The list is hidden when no parents are returned.
            parentListView.IsVisible = parentList.Count() > 0;
        }
    }
}
