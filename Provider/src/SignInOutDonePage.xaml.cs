/*
 * Lists the children whose sign-in or sign-out is already recorded for one program and date,
 * optionally narrowed to a school and a classroom. Staff can undo an entry, record a temperature
 * or open a child's details after PIN entry. Each constructor sets the scope through Initialized,
 * which stores the filters and picks the row template. RefreshAsync loads the children into
 * childList. The search box and RemoveRollCall then work on childList.Models and on whatever
 * collection the list view currently shows, so both depend on a refresh having run first.
 */
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider
{
    public partial class SignInOutDonePage : ContentPage, IAsyncRefreshable
    {
        public string ActionName { get; set; }
        public RollCallViewModel SelectedRollCall { get; set; }
        public UserModel SelectedUser { get; set; }

        /// <summary>
        /// Together with schoolId and classroom, these scope values are passed unchanged to
        /// GetChildByRequirement on every refresh.
        /// </summary>
        private bool hasClassroom;
        private bool allClassroom;
        private string classroom;
        private int? schoolId;
        /// <summary>
        /// Holds the full, unfiltered rows; the list view may be showing a filtered copy of them
        /// instead.
        /// </summary>
        private ChildListModel childList;
        private ProgramModel Program;
        private DateTime SelectedDate;

        /// <summary>
        /// Scope is the program alone, or one school when schoolId is given, with no classroom
        /// filter.
        /// </summary>
        public SignInOutDonePage(ProgramModel programModel, DateTime selectedDate, string actionName, int? schoolId = null)
        {
            InitializeComponent();
            Initialized(programModel, selectedDate, actionName, schoolId, null, false, false);
        }

        /// <summary>
        /// Scope is one named classroom within the school.
        /// </summary>
        public SignInOutDonePage(ProgramModel programModel, DateTime selectedDate, string actionName, int schoolId, string classroom)
        {
            InitializeComponent();
            Initialized(programModel, selectedDate, actionName, schoolId, classroom, true, false);
        }

        /// <summary>
        /// Scope is the school, with allClassroom passed on to the child query.
        /// </summary>
        public SignInOutDonePage(ProgramModel programModel, DateTime selectedDate, string actionName, int schoolId, bool allClassroom)
        {
            InitializeComponent();
            Initialized(programModel, selectedDate, actionName, schoolId, null, true, allClassroom);
        }

        /// <summary>
        /// Picks one of four templates by action (sign-in done or sign-out done) and by device
        /// idiom; for any other action or idiom, ItemTemplate is left unchanged.
        /// </summary>
        public void Initialized(ProgramModel programModel, DateTime selectedDate, string actionName, int? schoolId, string classroom, bool hasClassroom, bool allClassroom)
        {
            ActionName = actionName;
            Program = programModel;
            SelectedDate = selectedDate;
            SelectedUser = App.CurrentUser;
            this.schoolId = schoolId;
            this.allClassroom = allClassroom;
            this.hasClassroom = hasClassroom;
            this.classroom = classroom;

            if (ActionNameType.IsActionSignInDone(ActionName))
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    childListView.ItemTemplate = (DataTemplate)Resources["phoneSignInDoneTemplate"];
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    childListView.ItemTemplate = (DataTemplate)Resources["tabletSignInDoneTemplate"];
                }
            }
            else if (ActionNameType.IsActionSignOutDone(ActionName))
            {
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    childListView.ItemTemplate = (DataTemplate)Resources["phoneSignOutDoneTemplate"];
                }
                else if (Device.Idiom == TargetIdiom.Tablet)
                {
                    childListView.ItemTemplate = (DataTemplate)Resources["tabletSignOutDoneTemplate"];
                }
            }
        }

        /// <summary>
        /// True when BaseBLL treats SelectedDate as the current date for the current site.
        /// </summary>
        public bool EnabledSigning
        {
            get
            {
                var baseBL = new BaseBLL();
                return baseBL.IsCurrentDate(this.SelectedDate, Settings.CurrentSiteId);
            }
        }

        public bool EnabledTemperature
        {
            get
            {
                // Temperature entry is offered only when the current site id is in this fixed
                // list.
                var extendedSiteIds = new int[] { 636, 679, 681, 683, 687, 688, 689, 690, 1178, 1585, 1586, 1588, 1589, 1590, 1194 };
                return extendedSiteIds.Contains(Settings.CurrentSiteId);
            }
        }

        /// <summary>
        /// Shared by OnTemperature and OnUndo, so that only one of the two handlers runs at a time,
        /// on top of the PreventMultiClicking wrapper.
        /// </summary>
        bool enabled = true;
        public async void OnTemperature(object sender, EventArgs e)
        {
            if (!enabled) return;
            enabled = false;
            await App.GlobalLayout.PreventMultiClicking((CachedImage)sender, async () =>
            {
                CachedImage item = (CachedImage)sender;
                // Each row's binding context is its roll call, so the tapped image identifies the
                // child.
                SelectedRollCall = (RollCallViewModel)item.BindingContext;

                if (SelectedRollCall == null)
                {
                    enabled = true;
                    return;
                }

                await PopupNavigation.Instance.PushAsync(new TemperaturePopupView(SelectedRollCall, this, (int)SignInOutMethodEnum.Signature, false));
                enabled = true;
            });
        }

        /// <summary>
        /// Calls UndoSignIn or UndoSignOut with the program type id and the child. On success it
        /// drops the row locally instead of reloading; on failure it shows the error and leaves the
        /// row in place.
        /// </summary>
        public async void OnUndo(object sender, EventArgs e)
        {
            if (!enabled) return;
            enabled = false;
            await App.GlobalLayout.PreventMultiClicking((CachedImage)sender, async () =>
            {
                CachedImage item = (CachedImage)sender;
                RollCallViewModel rollCall = (RollCallViewModel)item.BindingContext;

                if (rollCall == null)
                {
                    enabled = true;
                    return;
                }

                if (ActionNameType.IsActionSignInDone(ActionName))
                {
                    var rollCallBL = new RollCallBLL();
                    var arg = new object[] { Program.TypeId, rollCall.Child };
                    var result = await rollCallBL.UndoSignIn(ActionName, arg);
                    if (!result.IsSuccess)
                    {
                        await DisplayAlert(AppResources.alert, result.ErrorMessage, AppResources.alertOk);
                        return;
                    }
                }
                else if (ActionNameType.IsActionSignOutDone(ActionName))
                {
                    var rollCallBL = new RollCallBLL();
                    var arg = new object[] { Program.TypeId, rollCall.Child };
                    var result = await rollCallBL.UndoSignOut(ActionName, arg);
                    if (!result.IsSuccess)
                    {
                        await DisplayAlert(AppResources.alert, result.ErrorMessage, AppResources.alertOk);
                        return;
                    }
                }
                RemoveRollCall(rollCall.Child);
            });
            // A return inside the lambda only ends the lambda, so this line runs after failed
            // undos too and re-opens the guard.
            enabled = true;
        }

        public void OnItemSelected(object sender, EventArgs e)
        {
            ListView listView = (ListView)sender;
            // Clearing the selection stops rows from staying highlighted and lets the same row
            // raise events again.
            listView.SelectedItem = null;
        }

        public async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
        }

        public async void OnChildDetailTapped(object sender, EventArgs e)
        {
            var view = (View)sender;
            if (!view.IsEnabled) return;
            // The tapped view is disabled until the keypad page has been pushed, which blocks
            // double taps.
            view.IsEnabled = false;

            SelectedRollCall = (RollCallViewModel)view.BindingContext;

            KeyPadPage keypadPage = new KeyPadPage(SelectedUser.PinCode, false, KeyPadPage.UnLockType.ValidationUserOnly);
            // Runs only after a valid PIN. It reads the SelectedRollCall field at that moment, so
            // a later tap that changes the field changes which child opens.
            keypadPage.OnPinValid = () =>
            {
                if (SelectedRollCall != null)
                {
                    ChildInfoTabPage infoPage = new ChildInfoTabPage(SelectedRollCall.Child);
                    Navigation.PushAsync(infoPage);
                }
            };
            await Navigation.PushModalAsync(keypadPage);
            view.IsEnabled = true;
        }

        /// <summary>
        /// Every returned child becomes a RollCallViewModel for the current action. An empty result
        /// hides the list; a null result shows an empty collection, also hidden.
        /// </summary>
        public async Task RefreshAsync()
        {
            var children = await DataManager.Instance.GetChildByRequirement(Program, SelectedDate, ActionName, schoolId, hasClassroom, allClassroom, classroom);
            if (children != null)
            {
                childList = new ChildListModel(children.Select(x => new RollCallViewModel(x, ActionName)).ToList());

                childListView.ItemsSource = childList.Models;
                childListView.IsVisible = childList.Models.Count() > 0;
            }
            else
            {
                childListView.ItemsSource = new ObservableCollection<RollCallViewModel>();
                childListView.IsVisible = false;
            }
        }

        void ChildSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Nothing to search until a refresh has set the list.
            if (childList == null) return;
            if (String.IsNullOrEmpty(e.NewTextValue))
            {
                // Restores the full collection itself rather than a copy, so later removals affect
                // what is shown.
                childListView.ItemsSource = childList.Models;
            }
            else
            {
                // Every space-separated word must appear in the name, as on the sign-in page.
                string[] words = e.NewTextValue.ToLower().Split(' ');
                // The filtered view is a new collection, which is why RemoveRollCall must remove
                // from both it and Models. For example, "jo sm" keeps any name containing both
                // "jo" and "sm", in any order; repeated spaces yield empty words, which every name
                // contains.
                childListView.ItemsSource = new ObservableCollection<RollCallViewModel>(
                    childList.Models.Where(x =>
                    {
                        var result = true;
                        foreach (string word in words)
                        {
                            result = result && x.Child.DisplayName.ToLower().Contains(word);
                        }
                        return result;
                    }).ToList()
                );
            }
        }

        /// <summary>
        /// Matches by child Id and removes the row from the displayed collection and from Models.
        /// When both are the same collection, the second Remove finds nothing. Visibility follows
        /// the full list, not the filtered one.
        /// </summary>
        public void RemoveRollCall(ChildModel model)
        {
            var rollCall = childList.Models.Where(x => x.Child.Id.Equals(model.Id)).FirstOrDefault();
            if (rollCall != null)
            {
                // Assumes ItemsSource is an IList, which holds for the ObservableCollections set
                // in this class.
                var items = (IList<RollCallViewModel>)childListView.ItemsSource;
                items.Remove(rollCall);
                childList.Models.Remove(rollCall);
            }
            childListView.IsVisible = childList.Models.Count() > 0;
        }
    }
}
