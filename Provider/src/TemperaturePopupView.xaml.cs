/*
 * A popup for recording a child's sign-in temperature. It starts from the roll call's stored
 * value, or 36.8 if there is none. The user steps it by 0.1, and the name is highlighted at 37.3
 * or above. Submit records the value through RollCallBLL, refreshes the caller and closes; cancel
 * closes without saving.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Provider
{
	public partial class TemperaturePopupView : PopupPage
	{
		private RollCallViewModel rollCallViewModel;
		private Decimal? decimalTemp;
        private IAsyncRefreshable _context;
        /// <summary>
        /// Passed unchanged to SiteSignInTemperature; 0 unless the caller supplies one.
        /// </summary>
        private int _methodId = 0;

		public TemperaturePopupView(RollCallViewModel SelectedRollCall, IAsyncRefreshable context, int methodId = 0, bool readOnly = false)
		{
			InitializeComponent();
			rollCallViewModel = SelectedRollCall;
			_context = context;
            _methodId = methodId;
			this.childName.Text = rollCallViewModel.DisplayName;

			decimalTemp = (rollCallViewModel.SignInTemperature.HasValue)
									 ? rollCallViewModel.SignInTemperature
									 : 36.8m;

			// The text is rounded to one place, but decimalTemp keeps full precision: 37.26 shows
			// as 37.3 yet stays 37.26 internally.
			decimal displayTemp = Math.Round(decimalTemp.GetValueOrDefault(), 1);
			this.temperature.Text = displayTemp.ToString();
			UpdatePopColor();
			// Read-only shows the temperature with no way to change or submit it.
			decreaseButton.IsEnabled = increaseButton.IsEnabled = submitButton.IsEnabled = !readOnly;
		}

		private void UpdatePopColor()
		{
			// The threshold is inclusive: 37.3 turns the name orange-red, while 37.2 leaves it
			// white.
			if (decimalTemp >= 37.3m)
			{
				this.childName.BackgroundColor = Color.OrangeRed;
			}
			else
			{
				this.childName.BackgroundColor = Color.White;
			}
		}
		private void OnDecreasing(object sender, EventArgs e)
		{
			// No lower or upper limit is applied, so repeated presses keep moving the value.
			decimalTemp = decimalTemp - 0.1m;
			decimal displayTemp = Math.Round(decimalTemp.GetValueOrDefault(), 1);
			this.temperature.Text = displayTemp.ToString();
			UpdatePopColor();
		}

		private void OnIncreasing(object sender, EventArgs e)
		{
			decimalTemp = decimalTemp + 0.1m;
			decimal displayTemp = Math.Round(decimalTemp.GetValueOrDefault(), 1);
			this.temperature.Text = displayTemp.ToString();
			UpdatePopColor();
		}

		async void OnSubmit(object sender, EventArgs e)
		{
			// With no roll call, submit does nothing and the popup stays open.
			if (rollCallViewModel != null)
			{
				var bll = new RollCallBLL();
				// The unrounded decimalTemp is saved, not the displayed text.
				bll.SiteSignInTemperature(rollCallViewModel.Child, decimalTemp.GetValueOrDefault(), _methodId);
                // The caller is refreshed before the popup is removed.
                await _context.RefreshAsync();

                await PopupNavigation.Instance.PopAsync(true);
			}
		}

		async void OnCancel(object sender, EventArgs e)
		{
			await PopupNavigation.Instance.PopAsync(true);
		}
	}
}
