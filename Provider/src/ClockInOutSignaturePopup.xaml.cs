/*
 * Popup where a staff member signs to clock a roster entry, with an optional temperature. OnSubmit
 * saves the signature image and passes its path and the temperature to the view model's
 * SignatureClocking. Both submit and cancel refresh the page beneath if it is IAsyncRefreshable,
 * then close the popup.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class ClockInOutSignaturePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        private ClockInOutViewModel vm_ClockInOut;

        /// <summary>
        /// Null until a plus or minus press; it shows as "--" and is sent to SignatureClocking as
        /// null.
        /// </summary>
        private decimal? decimalTemp;

        public ClockInOutSignaturePopup(ClockInOutViewModel model)
        {
            InitializeComponent();

            vm_ClockInOut = model;
            staffName.Text = model.StaffName;
            rosterTime.Text = model.RosterTime;
            temperature.Text = decimalTemp.HasValue ? Math.Round(decimalTemp.Value, 1).ToString() : "--";

            // The temperature controls appear only when the TemperatureOption setting is 1.
            this.temperatureLayout.IsVisible = (App.CurrentSetting.TemperatureOption == 1);
        }

        void OnDecreasing(object sender, EventArgs e)
        {
            // The first press starts from 36.8, so one minus shows 36.7 and one plus shows 36.9;
            // later presses step from the current value.
            decimalTemp = decimalTemp.HasValue ? decimalTemp : 36.8M;
            decimalTemp = decimalTemp - 0.1M;

            var tempData = Math.Round(decimalTemp.Value, 1);
            temperature.Text = tempData.ToString();
        }

        void OnIncreasing(object sender, EventArgs e)
        {
            decimalTemp = decimalTemp.HasValue ? decimalTemp : 36.8M;
            decimalTemp = decimalTemp + 0.1M;

            var tempData = Math.Round(decimalTemp.Value, 1);
            temperature.Text = tempData.ToString();
        }

        async void OnSubmit(object sender, EventArgs e)
        {
            if(signaturePad.IsBlank.Invoke())
            {
                await DisplayAlert(AppResources.alert, AppResources.alertSignature, AppResources.alertOk);
                return;
            }

            var storage = MediaStorage.GetInstance(MediaStorage.Type.StaffSignature);
            // The image goes to the staff-signature storage folder under a new file name; an empty
            // path means the save failed, and nothing is clocked.
            var filepath = signaturePad.SaveImage.Invoke(storage.Path, MediaStorage.GenerateNewFilename());
            if (string.IsNullOrEmpty(filepath))
            {
                await DisplayAlert(AppResources.alert, String.Format(AppResources.alertSaveSignatureFailed, string.Empty), AppResources.alertOk);
                return;
            }

            await vm_ClockInOut.SignatureClocking(filepath, decimalTemp);

            // Rg popups are kept apart from the main navigation stack, so the last entry here is
            // the page under the popup.
            var current = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1];
            if (current is IAsyncRefreshable)
            {
                await(current as IAsyncRefreshable).RefreshAsync();
            }

            await PopupNavigation.Instance.PopAsync(true);
        }

        async void OnCancel(object sender, EventArgs e)
        {
            var current = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1];
            if (current is IAsyncRefreshable)
            {
                await (current as IAsyncRefreshable).RefreshAsync();
            }

            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
