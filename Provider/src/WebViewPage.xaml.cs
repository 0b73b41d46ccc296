/*
 * Hosts a web view that opens the given relative path on the web view's host URL, using the
 * current user's cookies. While the page is visible, it takes over the shared left header button.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class WebViewPage : ContentPage, ILockable
    {
        private string relativePath;

        public bool IsLockAllowed => true;

        public WebViewPage(string relativePath)
        {
            this.relativePath = relativePath;
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            // Device.OnPlatform takes iOS, Android and Windows Phone values in that order, so only
            // iOS gets 20 units of top padding.
            this.Padding = new Thickness(0, Device.OnPlatform<int>(20, 0, 0), 0, 0);

            webview.Cookies = App.CurrentUser.CookieContainer;
            webview.Url = string.Format("{0}{1}", webview.HostUrl, relativePath);
            webview.ToHome = async () =>
            {
                await this.Navigation.PopToRootAsync(true);
            };
        }

        protected override void OnAppearing()
        {
            // The booking manager page hides the booking status indicator while it is open.
            if(this.relativePath.Equals(Constants.LinkBookingManager))
            {
                NotificationUtil.BookingStatus.ForceInvisible = true;
            }

            App.GlobalLayout.SetLeftButtonAsHome(new Command(async () =>
            {
                if (this.relativePath.Equals(Constants.LinkBookingManager))
                {
                    // Leaving the booking manager shows the indicator again and starts a
                    // background fetch of pending bookings for the current site.
                    NotificationUtil.BookingStatus.ForceInvisible = false;
                    NotificationUtil.Instance.BackgroundFetchPendingBooking(Settings.CurrentSiteId);
                }

                await Application.Current.MainPage.Navigation.PopAsync();
            }));

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Cleared for every path, which also covers leaving by any route other than the left
            // button.
            NotificationUtil.BookingStatus.ForceInvisible = false;
            base.OnDisappearing();

            App.GlobalLayout.SetLeftButtonAsFilter(App.GlobalLayout.FilterCommand);
        }
    }
}
