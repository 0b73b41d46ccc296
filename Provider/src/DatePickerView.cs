/*
 * Wraps a DatePicker that shows the day name, day, month name and year, and forwards its
 * DateSelected event to OnDateChanged. Both picks by the user and sets through SelectedDate reach
 * the callback.
 */
using System;

using Xamarin.Forms;

namespace Provider
{
    /// <summary>
    /// The date control the date pages name datePicker: setting SelectedDate raises OnDateChanged.
    /// </summary>
    public class DatePickerView : ContentView
    {
        private readonly DatePicker picker = new DatePicker { Format = "ddd dd MMM yyyy" };

        public Action<DateTime> OnDateChanged { get; set; }

        public DateTime SelectedDate
        {
            get { return picker.Date; }
            // The time of day is dropped.
            set { picker.Date = value.Date; }
        }

        public DatePickerView()
        {
            picker.DateSelected += (sender, e) => OnDateChanged?.Invoke(e.NewDate);
            Content = picker;
        }

        public void SelectToday()
        {
            // Uses the site's date, not the device's.
            SelectedDate = DateTimeCenter.GetSiteDate(Settings.CurrentSiteId);
        }
    }
}
