/*
 * Builds a grouped detail list for one child: an information group first, then one group for each
 * session summary that AttendanceBLL derives from the child's programs and attendance, then a
 * notes group only when the child has a note. ViewChildNoteCommand puts a PIN check in front of
 * the notes page, and OnCloseCommand pops this page off the navigation stack.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildDetailPopup : ContentPage
    {
        private ChildSummaryViewModel model;

        public ChildDetailPopup(ChildSummaryViewModel model)
        {
            this.model = model;
            InitializeComponent();
            Title = model.Name;

            var attendanceBLL = new AttendanceBLL();
            var profile = new GroupViewModel<object>() { LongName = "Infomation" };
            profile.Add(new ChildSummaryTemplateSelector.Profile(model));
            
            var notes = new GroupViewModel<object>() { LongName = "Notes" };
            notes.Add(new ChildSummaryTemplateSelector.Notes(model));

            var listSource = new ObservableCollection<GroupViewModel<object>>();
            listSource.Add(profile);

            // Each returned group is read as GroupViewModel<ProgramModel>, and its items are cast
            // to ChildSessionSummaryViewModel and copied into an object group, so every group fits
            // the one list source.
            var summaryResults = attendanceBLL.GetChildSessionSummary(model.ProgramModelList, model.AttendanceModelList);
            foreach (GroupViewModel<ProgramModel> summaryResult in summaryResults)
            {
                var group = new GroupViewModel<object>() { LongName = summaryResult.LongName };
                foreach (object item in summaryResult)
                {
                    group.Add((ChildSessionSummaryViewModel)item);
                }
                listSource.Add(group);
            }
            
            // The notes group is added after all session groups, so it sits at the bottom of the
            // list.
            if (model.ChildModel.HasChildNote)
            {
                listSource.Add(notes);
            }

            summaryListView.ItemsSource = listSource;
        }

        public ICommand ViewChildNoteCommand
        {
            get
            {
                return new Command(async obj =>
                {
                    KeyPadPage keypadPage = new KeyPadPage(App.CurrentUser.PinCode, false, KeyPadPage.UnLockType.ValidationUserOnly);
                    // The notes page is pushed only after the current user's PIN passes the modal
                    // keypad.
                    keypadPage.OnPinValid = () =>
                        {
                            var notePage = new ChildNotesPage(model.ChildModel);
                            Navigation.PushAsync(notePage);
                        };
                    await Navigation.PushModalAsync(keypadPage);
                });
            }
        }


        public ICommand OnCloseCommand
        {
            get
            {
                return new Command(async obj =>
                {
                    // ChildrenSummaryPage pushes this page with Navigation.PushAsync.
                    await Navigation.PopAsync(true);
                });
            }
        }
    }
}
