using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Linq;

namespace Provider
{
    public partial class AttendancesForNotePage : ContentPage, ILockable
    {
        /// <summary>
        /// The note text and the two flags are passed unchanged to SendAttendanceForNote.
        /// </summary>
        private string note;
        private bool isOverwritten;
        private bool isMarkedAbsent;

        /// <summary>
        /// The full working list. Removals edit it directly, while searching shows filtered copies
        /// of it.
        /// </summary>
        private ObservableCollection<AttendanceForNoteViewModel> data;

        public bool IsLockAllowed
        {
            get { return true; }
        }

        public AttendancesForNotePage(string note, bool isMarkedAbsent, bool isOverwritten, DateTime startDate, DateTime endDate,
                                    IList<ChildModel> childModels,
                                    string[] programCategoryCodes, string[] days)
        {
            this.note = note;
            this.isMarkedAbsent = isMarkedAbsent;
            this.isOverwritten = isOverwritten;

            InitializeComponent();

            // LoadData is async void, so the constructor returns before the records arrive, and
            // data stays null until then.
            LoadData(startDate, endDate, childModels, programCategoryCodes, days);

        }

        public System.Windows.Input.ICommand OnRemoveAttendance => new Command((object obj) =>
        {
            // A filtered search result is a separate list, so a removal shows on screen at once
            // only when the unfiltered data is bound.
            data.Remove(obj as AttendanceForNoteViewModel);
        });

        /// <summary>
        /// Cleared before the awaited send and restored afterwards, so taps that arrive while a
        /// send is in progress return immediately.
        /// </summary>
        bool enabled = true;
        public System.Windows.Input.ICommand OnSendCommand => new Command(async (object obj) =>
        {
            if (!enabled) { return; }
            enabled = false;

            await App.GlobalLayout.PreventMultiClicking(Content, async () =>
            {
                // IDs come from data rather than from listView.ItemsSource, so rows hidden by the
                // search are still sent.
                var attendanceIds = data.Select(x => x.Model.Id).ToArray();

                var attendanceBLL = new AttendanceBLL();
                var response = await attendanceBLL.SendAttendanceForNote(attendanceIds, note, isMarkedAbsent, isOverwritten);

                if (response.IsSuccess)
                {
                    // A successful response can still carry a message, and that message is shown
                    // in place of the generic uploaded alert.
                    if (!string.IsNullOrEmpty(response.ErrorMessage))
                    {
                        await DisplayAlert(AppResources.alert, response.ErrorMessage, AppResources.alertOk);
                    }
                    else
                    {
                        await DisplayAlert(AppResources.alert, AppResources.alertNoteUploaded, AppResources.alertOk);
                    }

                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert(AppResources.alert, AppResources.alertNoteFailed, AppResources.alertOk);
                }
            });

            enabled = true;
        });

        private async void LoadData(DateTime startDate, DateTime endDate,
                                    IList<ChildModel> childModels,
                                    string[] programCategoryCodes, string[] days)
        {
           await App.GlobalLayout.PreventMultiClicking(Content, async () =>
            {
                var attendanceBLL = new AttendanceBLL();

                var responseResult = await attendanceBLL.GetAttendanceForNoteRequest(Settings.CurrentSiteId, startDate.Date, endDate.Date, childModels, programCategoryCodes, days);

                if (responseResult.IsSuccess)
                {
                    data = new ObservableCollection<AttendanceForNoteViewModel>(
                            responseResult.Data.Select(x => new AttendanceForNoteViewModel(x)).ToList()
                            );
                }
                else
                {
                    // On failure the list is simply empty, and no alert is shown.
                    data = new ObservableCollection<AttendanceForNoteViewModel>();
                }

                listView.ItemsSource = data;

            });
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                listView.ItemsSource = data;
            }
            else
            {
                // For example, "ann sm" splits into "ann" and "sm", and a child is kept only if
                // the lower-cased name contains both. Double spaces yield empty words, which every
                // name contains.
                var words = e.NewTextValue.ToLower().Split(' ');

                listView.ItemsSource = data.Where(x =>
                {
                    bool isMatch = false;

                    foreach (string word in words)
                    {
                        isMatch = x.ChildName.ToLower().Contains(word);
                        // The loop stops at the first word that does not match, so isMatch ends
                        // true only when all words matched.
                        if (!isMatch)
                        {
                            break;
                        }
                    }

                    return isMatch;
                }).ToList();
            }
        }
    }
}
