/*
 * Shows the children of one program and date who still need a sign-in or sign-out, and lets staff
 * record attendance, absence or temperature for each child. The three constructors all lead into
 * Initialize, which stores the filter values and picks a phone or tablet row template from the
 * action name. RefreshAsync then loads the children through DataManager into ChildList, whose
 * Models collection backs the ListView. Tap handlers store the tapped row in SelectedRollCall
 * before opening another page or popup, and the callbacks OnSignatureSuccess and
 * OnItemSelectedCallback read it later, so a row must be selected before those callbacks run. Each
 * completed action drops the child's row through RemoveRollCall.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class SignInOutPage : ContentPage, IAsyncRefreshable, ISignable, ISelectable<string>
    {
        public DateTime SelectedDate { get; set; }
        public ContactModel SelectedContact { get; set; }
        public RollCallViewModel SelectedRollCall { get; set; }
        public UserModel SelectedUser { get; set; }   
        public ChildListModel ChildList { get; set; }
        public ProgramModel Program { get; set; }
        public string ActionName { get; set; }
        public int ProgramTypeId { get; set; }
        public string ItemSelected { get; set; }
        /// <summary>
        /// Recomputed on every read by asking BaseBLL whether SelectedDate is the current date for
        /// the current site.
        /// </summary>
        public bool EnabledSigning { get => new BaseBLL().IsCurrentDate(SelectedDate, Settings.CurrentSiteId); }
        public bool EnabledTemperature 
        { 
            get 
            {
                int[] temperatureSiteIds = { 636, 679, 681, 683, 687, 688, 689, 690, 1178, 1585, 1586, 1588, 1589, 1590, 1194 };
                // True when the app's TemperatureOption is 1 and the page works by roll call, or
                // when the current site is in the fixed list, whatever the method.
                return (App.CurrentSetting.TemperatureOption == 1 && methodId == (int)SignInOutMethodEnum.RollCall) || temperatureSiteIds.Contains(Settings.CurrentSiteId);
            }
        }

        /// <summary>
        /// Used both as the toolbar item's text and as the key for finding that item again in
        /// SetSmsToolbarItem.
        /// </summary>
        string notificationName = "SMS";
        bool allClassroom;
        bool hasClassroom;

        string classroom;
        int? schoolId;
        int methodId;

        /// <summary>
        /// Page-wide guard shared by OnAttend and OnTemperature, so a tap on one is ignored while
        /// the other is in progress; each callback sets it back to true when it finishes.
        /// </summary>
        bool enabled = true;

        /// <summary>
        /// No classroom filter; hasClassroom and allClassroom are passed as false and schoolId may
        /// be null.
        /// </summary>
        public SignInOutPage(ProgramModel programModel, DateTime selectedDate, string actionName, int methodId, int? schoolId = null)
        {
            // Must run before Initialize, which reads Resources and assigns childListView's
            // template.
            InitializeComponent();

            Initialize(programModel, selectedDate, actionName, methodId, schoolId, null, false, false);
        }

        /// <summary>
        /// Filters to one classroom of a given school, so hasClassroom is true.
        /// </summary>
        public SignInOutPage(ProgramModel programModel, DateTime selectedDate, string actionName, int methodId, int schoolId, string classroom)
        {
            InitializeComponent();

            Initialize(programModel, selectedDate, actionName, methodId, schoolId, classroom, true, false);
        }

        /// <summary>
        /// School-level variant with hasClassroom true, leaving the allClassroom flag to the
        /// caller.
        /// </summary>
        public SignInOutPage(ProgramModel programModel, DateTime selectedDate, string actionName, int methodId, int schoolId, bool allClassroom)
        {
            InitializeComponent();

            Initialize(programModel, selectedDate, actionName, methodId, schoolId, null, true, allClassroom);
        }

        void Initialize(ProgramModel programModel, DateTime selectedDate, string actionName, int methodId, int? schoolId, string classroom, bool hasClassroom, bool allClassroom)
        {
            Program = programModel;
            this.methodId = methodId;

            SelectedDate = selectedDate;
            ProgramTypeId = programModel.TypeId;
            ActionName = actionName;
            SelectedUser = App.CurrentUser;
            this.schoolId = schoolId;
            this.classroom = classroom;
            this.hasClassroom = hasClassroom;
            this.allClassroom = allClassroom;

            // If the action is neither sign-in nor sign-out, or the idiom is neither phone nor
            // tablet, the template defined in XAML stays in place.
            if (ActionNameType.IsActionSignIn(ActionName))
            {
                if (Device.Idiom == TargetIdiom.Phone)
                    childListView.ItemTemplate = (DataTemplate)Resources["phoneSignInTemplate"];

                else if (Device.Idiom == TargetIdiom.Tablet)
                    childListView.ItemTemplate = (DataTemplate)Resources["tabletSignInTemplate"];
            }
            else if (ActionNameType.IsActionSignOut(ActionName))
            {
                if (Device.Idiom == TargetIdiom.Phone)
                    childListView.ItemTemplate = (DataTemplate)Resources["phoneSignOutTemplate"];

                else if (Device.Idiom == TargetIdiom.Tablet)
                    childListView.ItemTemplate = (DataTemplate)Resources["tabletSignOutTemplate"];
            }
        }

        /// <summary>
        /// Removes the SMS item when no attendance record is given. It adds the item only when a
        /// record exists, no item is present yet, the action is a sign-in and ProgramBLL allows SMS
        /// for the date. Repeated refreshes with a record therefore leave a single item.
        /// </summary>
        void SetSmsToolbarItem(AttendanceModel attendance)
        {
            ToolbarItem item;

            if ((item = ToolbarItems.Where(x => x.Text.Equals(notificationName)).FirstOrDefault()) != null && attendance == null)
                ToolbarItems.Remove(item);

            if (ToolbarItems.Where(x => x.Text.Equals(notificationName)).FirstOrDefault() == null && attendance != null)
            {
                var programBll = new ProgramBLL();

                if (ActionNameType.IsActionSignIn(ActionName) && programBll.IsSmsNotificationAllowed(SelectedDate))
                {
                    item = new ToolbarItem(notificationName, "ic_action_notify", async () =>
                    {
                        // The SMS page receives every child still listed in ChildList.Models when
                        // the item is tapped.
                        await Navigation.PushAsync(new SmsNotificationPage(SmsNotification.Type.NotifyArrive, ChildList.Models.Select(x => x.Child).ToList()));
                    });

                    ToolbarItems.Add(item);
                }
            }
        }

        public async void OnAbsent(object sender, EventArgs e)
        {
            // The image is disabled for the duration of the push, so a second tap cannot open the
            // reason page twice.
            CachedImage target = (CachedImage)sender;

            if (target.IsEnabled == false)
                return;

            target.IsEnabled = false;

            // Stored before navigating because OnItemSelectedCallback later signs this child in as
            // absent, using ItemSelected as the reason.
            SelectedRollCall = (RollCallViewModel)target.BindingContext;

            await Navigation.PushAsync(new SiteReferencePage(ReferenceType.GetAbsentReason(ActionName), this, SelectedRollCall.ChildNotes));

            target.IsEnabled = true;
        }

        public async void OnAttend(object sender, EventArgs e)
        {
            if (!enabled)
                return;

            enabled = false;

            await App.GlobalLayout.PreventMultiClicking((CachedImage)sender, async () =>
            {
                CachedImage target = (CachedImage)sender;
                SelectedRollCall = (RollCallViewModel)target.BindingContext;

                if (SelectedRollCall == null)
                {
                    enabled = true;
                    return;
                }

                // Roll call records the sign-in or sign-out at once and drops the row. Signature
                // opens ContactPage with this page, and signed children are removed later in
                // OnSignatureSuccess. Any other method id only shows an alert.
                switch (methodId)
                {
                    case (int)SignInOutMethodEnum.RollCall: //By Roster
                        if (ActionNameType.IsActionSignIn(ActionName))
                        {
                            await new RollCallBLL().SignIn(ActionName, Program.TypeId, methodId, SelectedRollCall.Child, null);

                            RemoveRollCall(new List<ChildModel>() { SelectedRollCall.Child });
                        }
                        else if (ActionNameType.IsActionSignOut(ActionName))
                        {
                            await new RollCallBLL().SignOut(ActionName, Program.TypeId, methodId, SelectedRollCall.Child, null);
                            RemoveRollCall(new List<ChildModel>() { SelectedRollCall.Child });
                        }
                        break;
                    case (int)SignInOutMethodEnum.Signature: //By Contact

                        var contactPage = new ContactPage(this);
                        await Navigation.PushAsync(contactPage);

                        break;
                    default:
                        await DisplayAlert(AppResources.alert, AppResources.alertInvalidSignIn, AppResources.alertOk);
                        break;
                }

                enabled = true;
            });
        }

        public async void OnTemperature(object sender, EventArgs e)
        {
            if (!enabled)
                return;

            enabled = false;

            await App.GlobalLayout.PreventMultiClicking((CachedImage)sender, async () =>
            {
                CachedImage target = (CachedImage)sender;

                SelectedRollCall = (RollCallViewModel)target.BindingContext;
                if (SelectedRollCall == null)
                {
                    enabled = true;
                    return;
                }

                // The popup gets the row, this page and the method id; the row stays listed.
                await PopupNavigation.Instance.PushAsync(new TemperaturePopupView(SelectedRollCall, this, methodId));

                enabled = true;
            });
        }

        public void OnItemSelected(object sender, EventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        public async void OnItemTapped(object sender, ItemTappedEventArgs e)
        { }

        /// <summary>
        /// Child details are shown only after the current user's PIN is validated. The info page is
        /// pushed from OnPinValid, and the row is re-enabled once the modal keypad push completes,
        /// not when the PIN is entered.
        /// </summary>
        public async void OnChildDetailTapped(object sender, EventArgs e)
        {
            View target = (View)sender;

            if (target.IsEnabled == false)
                return;

            target.IsEnabled = false;

            SelectedRollCall = (RollCallViewModel)target.BindingContext;

            var keyPad = new KeyPadPage(SelectedUser.PinCode, false, KeyPadPage.UnLockType.ValidationUserOnly);
            keyPad.OnPinValid = () =>
            {
                // A row with no child opens nothing even after a valid PIN.
                if (SelectedRollCall.Child != null)
                {
                    var infoPage = new ChildInfoTabPage(SelectedRollCall.Child);
                    Navigation.PushAsync(infoPage);
                }
            };
            await Navigation.PushModalAsync(keyPad);

            target.IsEnabled = true;
        }

        public async Task RefreshAsync()
        {
            // The query combines program, date, action, school and the classroom options chosen by
            // the constructor.
            var collection = await DataManager.Instance.GetChildByRequirement(Program, SelectedDate, ActionName, schoolId, hasClassroom, allClassroom, classroom);

            if (collection != null)
            {
                ChildList = new ChildListModel(collection.Select(x => new RollCallViewModel(x, ActionName)).ToList());

                childListView.ItemsSource = ChildList.Models;
                childListView.IsVisible = ChildList.Models.Count() > 0;

                // Only the first child's attendance list is checked, and only its first record
                // decides the SMS item. If the first child has no records, the item is removed
                // even when other children have some.
                List<AttendanceModel> attendances = collection.Select(x => x.AttendanceList).FirstOrDefault();
                SetSmsToolbarItem(attendances?.FirstOrDefault());
            }
            else
            {
                // A null result leaves an empty, hidden list, but ChildList keeps its earlier
                // value.
                childListView.ItemsSource = new ObservableCollection<RollCallViewModel>();
                childListView.IsVisible = false;
            }
        }

        public async Task OnContactSelected()
        {
        }

        public async void OnSignatureSuccess(IList<ChildModel> signedChildren)
        {
            // Uses the parent of the child tapped in OnAttend; SelectedContact must also be set
            // before this runs.
            var parentId = SelectedRollCall.Child.ParentId;
            var parentBll = new ParentBLL();
            var parent = parentBll.GetParentMissingSignature(Settings.CurrentSiteId, parentId);
            
            RemoveRollCall(signedChildren);

            // The missing-signature prompt appears only when that parent has signatures missing
            // and the contact who signed is that same parent.
            if (parent != null && parent.ContactId == SelectedContact.Id)
            {
                if (await DisplayAlert(AppResources.alert, AppResources.alertHaveMissingSignature, AppResources.alertYes, AppResources.alertNo))
                {
                    var missingSignaturePage = new MissingSignature.AttendanceListPage(parent);
                    missingSignaturePage.LoadAttendances();

                    await Navigation.PushAsync(missingSignaturePage);
                }
            }
        }

        /// <summary>
        /// Signs SelectedRollCall's child in as absent with the reason in ItemSelected, showing the
        /// loading indicator meanwhile.
        /// </summary>
        public async Task OnItemSelectedCallback()
        {
            App.GlobalLayout.IsLoading = true;

            await new RollCallBLL().SignInAbsent(ActionName, Program.TypeId, SelectedRollCall.Child, ItemSelected);
            RemoveRollCall(new List<ChildModel>() { SelectedRollCall.Child });

            App.GlobalLayout.IsLoading = false;
        }

        void ChildSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            childListView.BeginRefresh();

            if (string.IsNullOrEmpty(e.NewTextValue))
                childListView.ItemsSource = ChildList.Models;

            else
            {
                // The search text is lower-cased and split on spaces, and a row matches only if
                // its display name contains every word. For example "ann le" matches "Anna Lee"
                // but not "Anna Smith". Empty text restores ChildList.Models itself, while a
                // filter shows a new copy.
                string[] words = e.NewTextValue.ToLower().Split(' ');
                childListView.ItemsSource = new ObservableCollection<RollCallViewModel>(ChildList.Models.Where(x =>
                {
                    bool found = true;
                    foreach (var word in words)
                        found = found && x.Child.DisplayName.ToLower().Contains(word);

                    return found;
                }).ToList());
            }

            childListView.EndRefresh();
        }

        /// <summary>
        /// Rows are matched by child Id, and children not in the list are skipped. Each row is
        /// removed from the shown source, which may be a filtered copy, and from Models, so the
        /// search results and the full list stay in step.
        /// </summary>
        public void RemoveRollCall(IList<ChildModel> children)
        {
            foreach (var item in children)
            {
                var rollcall = ChildList.Models.Where(x => x.Child.Id.Equals(item.Id)).FirstOrDefault();
                if (rollcall != null)
                {
                    ((IList<RollCallViewModel>)childListView.ItemsSource).Remove(rollcall);
                    ChildList.Models.Remove(rollcall);
                }
            }
            // Visibility follows the full list, not the filtered one, so an empty search result
            // stays visible.
            childListView.IsVisible = ChildList.Models.Count() > 0;
        }
    }
}
