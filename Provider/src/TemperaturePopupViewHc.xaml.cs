/*
 * Steps and highlights a temperature like the roll-call popup, but for a headcount line. Submit
 * writes the value straight onto the line's Temperature property, with no business-layer call,
 * then refreshes the caller and closes. Cancel closes without changing anything.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Provider.Version1;

namespace Provider
{
	public partial class TemperaturePopupViewHc : PopupPage
	{
		private Version1.HeadCountLineViewModel headcountLineViewModel;
		private Decimal? decimalTemp;
    private IAsyncRefreshable _context;
    

		public TemperaturePopupViewHc(Version1.HeadCountLineViewModel selectedHeadcountLine, IAsyncRefreshable context, bool readOnly = false)
		{
			InitializeComponent();
			headcountLineViewModel = selectedHeadcountLine;
			_context = context;
      this.childName.Text = headcountLineViewModel.ChildName;

			// A line with no temperature starts at 36.8. From then on decimalTemp always holds a
			// value, because adding or subtracting 0.1 keeps it non-null.
			decimalTemp = (headcountLineViewModel.Temperature.HasValue)
									 ? headcountLineViewModel.Temperature
									 : 36.8m;

			decimal displayTemp = Math.Round(decimalTemp.GetValueOrDefault(), 1);
			this.temperature.Text = displayTemp.ToString();
			UpdatePopColor();
		}

		private void UpdatePopColor()
		{
			// At or above 37.3 the name turns orange-red: five presses up from 36.8 reach 37.3.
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
			// With no line, submit leaves the popup open.
			if (headcountLineViewModel != null)
			{
				// Only the view model changes here, and it receives the unrounded value.
				headcountLineViewModel.Temperature = decimalTemp;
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
