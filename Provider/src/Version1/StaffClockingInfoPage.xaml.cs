/*
 * Shows staff clocking records for a chosen date and loads them through ShowAllClockInfoViewModel,
 * which is also the page's binding context.
 */
using Plugin.Connectivity;
using Provider;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Version1
{
    public partial class StaffClockingInfoPage : ContentPage
    {
        public StaffClockingInfoPage()
        {
            InitializeComponent();

            var clockInfo = new ShowAllClockInfoViewModel();
            BindingContext = clockInfo;

            // Each date change reloads the data, wrapped in PreventMultiClicking on the picker.
            datePicker.OnDateChanged = async (obj) => await App.GlobalLayout.PreventMultiClicking(datePicker, async () => await clockInfo.LoadData(Content, datePicker.SelectedDate));
            datePicker.SelectToday();
            // Loads data once for the date that SelectToday has just set.
            clockInfo.LoadData(Content, datePicker.SelectedDate);
        }
    }
}
