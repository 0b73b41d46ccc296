/*
 * Shows the sites the signed-in user can access, filters them by name, and after a confirmation
 * opens the chosen site through App.Instance.AccessSitePage. The global status bar is hidden while
 * this page is shown and restored when it disappears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Plugin.DeviceInfo;
using Provider;
using Xamarin.Forms;

namespace Provider
{
    public partial class SiteListPage : ContentPage, ILockable
    {
        public bool IsLockAllowed
        {
            get { return true; }
        }

        public IList<AccessSite> AccessSites { get; set; }

        public SiteListPage()
        {
            // The bar is hidden both here and in OnAppearing, so it is hidden on the first display
            // and again when the page returns to the front.
            App.GlobalLayout.IsStatusVisible = false;
            
            InitializeComponent();

            Title = AppResources.headingSelectSite;

            var accessSiteBLL = new SiteBLL();
            AccessSites = accessSiteBLL.GetByUser(App.CurrentUser.Id);
            siteListView.ItemsSource = AccessSites;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.GlobalLayout.IsStatusVisible = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.GlobalLayout.IsStatusVisible = true;
        }

        private async void SiteList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            View view = sender as View;
            if (!view.IsEnabled)
            {
                return;
            }

            // The list stays disabled while the confirmation dialog and the site load run, so taps
            // during that time are ignored.
            view.IsEnabled = false;

            AccessSite selectedSite = e.Item as AccessSite;

            string alertConfirmation = string.Format(AppResources.alertSelectSite, selectedSite.Name);
            bool isSelect = await DisplayAlert(AppResources.alertSelectSiteTitle, alertConfirmation, AppResources.alertOk, AppResources.alertCancel);

            if (isSelect)
            {
                await App.GlobalLayout.PreventMultiClicking(null, async () =>
                {
                    await App.Instance.AccessSitePage(selectedSite);
                });
            }

            view.IsEnabled = true;
        }

        public void OnSearch(object sender, TextChangedEventArgs e)
        {
            siteListView.BeginRefresh();

            if (string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                siteListView.ItemsSource = AccessSites;
            }
            else
            {
                // This is a case-insensitive substring match, so "ma" keeps a site named "Maple".
                // Blank or whitespace-only text restores the full list.
                siteListView.ItemsSource = AccessSites.Where(x => x.Name.ToLower()
                    .Contains(e.NewTextValue.ToLower()));
            }

            siteListView.EndRefresh();
        }
    }
}
