/*
 * Uploads a site note for the current site over a date range and a set of weekdays, then reports
 * the outcome in an alert. The constructor shows the site name and builds Monday-to-Friday buttons
 * plus an ALL entry that the click action keeps in step with the others. The save command checks
 * days, dates and text before calling SiteBLL.UploadSiteNote. It guards itself with the enabled
 * flag and PreventMultiClicking so repeated taps do not start overlapping uploads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class SiteNotesPage : ContentPage, ILockable
    {
        private ObservableCollection<SelectableViewModel<string>> dayNames;

        /// <summary>
        /// Cleared while a save runs, so a tap arriving in that time returns at once.
        /// </summary>
        bool enabled = true;

        /// <summary>
        /// Always reports that locking is allowed for this page.
        /// </summary>
        public bool IsLockAllowed => true;
        
        public ICommand OnSaveAndFinishCommand
        {
            get
            {
                return new Command(async obj =>
               {
                   if (!enabled)
                       return;
                   enabled = false;

                   // The validation returns below leave only the inner lambda, so execution still
                   // reaches the line that sets enabled back to true.
                   await App.GlobalLayout.PreventMultiClicking(this.Content, async () =>
                   {
                       // Checks days first, then date order (equal dates pass), then non-blank
                       // text. The first failure shows one alert and skips the upload.
                       var selectedDays = dayNames.Where(x => x.Selected).Select(x => x.Model).ToArray();

                       if (selectedDays == null || selectedDays.Length == 0)
                       {
                           await DisplayAlert(AppResources.alert, AppResources.errorNoDaySelected, AppResources.alertOk);
                           return;
                       }

                       if (this.startDate.Date > this.endDate.Date)
                       {
                           await DisplayAlert(AppResources.alert, AppResources.errorStartEndDate, AppResources.alertOk);
                           return;
                       }

                       if (string.IsNullOrWhiteSpace(this.note.Text))
                       {
                           await DisplayAlert(AppResources.alert, AppResources.errorNoNoteEnter, AppResources.alertOk);
                           return;
                       }

                       SiteBLL siteBLL = new SiteBLL();
                       var result = await siteBLL.UploadSiteNote(Settings.CurrentSiteId, this.startDate.Date, this.endDate.Date, selectedDays, this.note.Text);
                       // A successful result that still carries an ErrorMessage shows that message
                       // instead of the uploaded confirmation. Any failed result shows the generic
                       // failure text.
                       if (result.IsSuccess)
                       {
                           if (!string.IsNullOrEmpty(result.ErrorMessage))
                               await DisplayAlert(AppResources.alertMessage, result.ErrorMessage, AppResources.alertOk);
                           else
                               await DisplayAlert(AppResources.alertMessage, AppResources.alertNoteUploaded, AppResources.alertOk);
                       }
                       else
                       {
                           await DisplayAlert(AppResources.alertMessage, AppResources.alertNoteFailed, AppResources.alertOk);
                       }
                   });

                   enabled = true;
               });
            }
        }

        public SiteNotesPage()

        {
            InitializeComponent();
            this.SiteName.Text = App.CurrentSite.Name;
            
            dayNames = new ObservableCollection<SelectableViewModel<string>>();
            dayNames.Add(new SelectableViewModel<string> { Model = "MON" });
            dayNames.Add(new SelectableViewModel<string> { Model = "TUE" });
            dayNames.Add(new SelectableViewModel<string> { Model = "WED" });
            dayNames.Add(new SelectableViewModel<string> { Model = "THU" });
            dayNames.Add(new SelectableViewModel<string> { Model = "FRI" });
            // ALL sits at index 5 here, the last of six entries, as the click action's Count - 1
            // lookup needs.
            dayNames.Add(new SelectableViewModel<string> { Model = "ALL" });
            days.Name = AppResources.labelDay;
            // Clicking ALL copies its current state to the five weekdays; clicking a weekday
            // clears ALL.
            this.days.ButtonClickedAction = index =>
            {
                var day = dayNames[index];
                if (day.Model.Equals("ALL"))
                {
                    foreach (var data in dayNames)
                    {
                        if (!data.Model.Equals(day.Model))
                        {
                            if (day.Selected)
                                data.Selected = true;
                            else
                                data.Selected = false;
                        }
                    }
                }
                else
                {
                    dayNames[dayNames.Count - 1].Selected = false;
                }
            };
            this.days.ButtonNames = dayNames;
        }
    }
}
