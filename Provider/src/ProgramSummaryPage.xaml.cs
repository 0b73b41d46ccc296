/*
 * Shows the daily summary grouped by program for the date in a DateToShow object that is shared
 * with other pages. It opens a children summary page for all children, for one program, or for one
 * session. Date changes are written back to the shared object before reloading, and OnAppearing
 * copies the shared date into the picker. This keeps pages that hold the same object on the same
 * day. Phones and tablets get different item templates, chosen once at construction.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProgramSummaryPage : ContentPage, IAsyncRefreshable
    {
        /// <summary>
        /// Shared and mutable: writes here are seen by every page given the same instance.
        /// </summary>
        DailySummaryHolderPage.DateToShow date;

        public ProgramSummaryPage(DailySummaryHolderPage.DateToShow datePicked)
        {
            InitializeComponent();
            date = datePicked;
            datePicker.OnDateChanged = OnDateTimeChanged;

            LoadDataTemplateBaseOnDevice();
        }

        /// <summary>
        /// Idioms other than phone and tablet keep the XAML-defined template.
        /// </summary>
        private void LoadDataTemplateBaseOnDevice()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                programListView.ItemTemplate = (DataTemplate)this.Resources["phoneTemplate"];
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                programListView.ItemTemplate = (DataTemplate)this.Resources["tabletTemplate"];
            }
        }

        public async void OnDateTimeChanged(DateTime selectedDate)
        {
            // Reads the picker's SelectedDate, not the callback argument.
            date.CurrentDate = datePicker.SelectedDate;
            await RefreshAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            datePicker.SelectedDate = date.CurrentDate;
			await RefreshAsync();
        }

        public ICommand OnViewAllCommand
        {
            get
            {
                // A new Command is built on each get. View All passes null instead of a session,
                // so the children page is not tied to one program.
                return new Command(async (obj) =>
                {
                    await App.GlobalLayout.PreventMultiClicking(Content, async () =>
                    {
                        var childSummaryPage = new ChildrenSummaryPage(date, null);
                        childSummaryPage.Title = AppResources.summaryHeadingChildren;
                        await Navigation.PushAsync(childSummaryPage);
                    });
                });
            }
        }

        private async void Children_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            await App.GlobalLayout.PreventMultiClicking(Content, async () =>
            {
                // The session is assembled from the tapped row's SessionName and the group's
                // program Id and TypeId.
                var group = e.Group as GroupViewModel<ProgramModel>;
                var item = e.Item as SummaryViewModel;
                var session = new SessionModel();
                session.SessionName = item.Model.SessionName;
                session.Id = group.Data.Id;
                session.TypeId = group.Data.TypeId;
                var childSummaryPage = new ChildrenSummaryPage(date, session);
                childSummaryPage.Title = session.SessionName;
                childSummaryPage.Model = session;
                await Navigation.PushAsync(childSummaryPage);
            });
        }

        public async Task RefreshAsync()
        {
            await App.GlobalLayout.PreventMultiClicking(null, async () => 
            {
                // Loads the grouped summary with Filter.Clear for the shared date.
                var result = await new DailySummaryBLL().GetGrouppedDailySummary(date.CurrentDate, DailySummaryBLL.Filter.Clear);
                foreach (var item in result)
                {
                    // Tapping a program group opens the children summary for that whole program,
                    // with its name as the title.
                    item.OnTapped = new Command(async obj =>
                    {
                        var model = obj as GroupViewModel<ProgramModel>;
                        var page = new ChildrenSummaryPage(date, model.Data);
                        page.Title = model.Data.Name;
                        page.Model = model.Data;
                        await Navigation.PushAsync(page);
                    });
                }
                programListView.ItemsSource = result;
                // The list is hidden when there are no programs.
                programListView.IsVisible = result.Count > 0;
            });
        }
    }
}
