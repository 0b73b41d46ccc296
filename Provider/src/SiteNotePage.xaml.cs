/*
 * Lists site notes for the current site on the date held in the shared DateToShow. It reloads when
 * the picker changes or the page appears, and a date change is written back to the shared object
 * first so other pages holding it follow.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SiteNotePage : ContentPage, IAsyncRefreshable
    {
        DailySummaryHolderPage.DateToShow Date;

        public SiteNotePage(DailySummaryHolderPage.DateToShow datePicked)
        {
            InitializeComponent(); 
            Date = datePicked;
            datePicker.OnDateChanged = OnDateTimeChanged;
        }

        public async void OnDateTimeChanged(DateTime date)
        {
            // Uses the picker's SelectedDate, not the callback argument, and updates the shared
            // date.
            Date.CurrentDate = datePicker.SelectedDate;
            await RefreshAsync();
        }

        public async Task RefreshAsync()
        {
            await App.GlobalLayout.PreventMultiClicking(Content, async () =>
            {
                // The notes are fetched synchronously inside the PreventMultiClicking call on the
                // page content.
                var list = new SiteBLL().GetSiteNotes(Settings.CurrentSiteId, Date.CurrentDate);
                siteNoteListView.ItemsSource = list;
                // The list is hidden when there are no notes for that day.
                siteNoteListView.IsVisible = list.Count > 0;
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            datePicker.SelectedDate = Date.CurrentDate;
            await RefreshAsync();
        }
    }
}
