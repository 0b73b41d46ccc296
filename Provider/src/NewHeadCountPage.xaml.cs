/*
 * Collects what is needed to create a head count: a name, a group, gender and age filters, and a
 * program. All the filter views share one FilterViewModel, and group, gender and age changes
 * rebuild the program list through LoadProgramUI. Group and program choices come back through
 * OnActionResult. OnConfirmCreation validates the input, creates the head count with HeadCountBLL,
 * and then replaces this page with the Version1 HeadCountTabPage.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using Provider.Filter;

namespace Provider
{
    public partial class NewHeadCountPage : ContentPage, ISelectable<string>, ILockable, IAsyncRefreshable, IActionResult, IAutoUploadable
    {

        FilterViewModel filterViewModel;
        string actionName;
        ProgramModel program;
        public bool IsHeadCountAllow => false;
        public ProgramModel Program { 
            get => program;
            set { program = value; }
        }

        ProgramModel selectedProgram;
        DateTime selectedDate;

        /// <summary>
        /// Each read builds a new Command. Every run awaits RefreshAsync, which rebuilds the
        /// program list with the current filters.
        /// </summary>
        public ICommand OnFilterActionCompleted => new Command(async (obj) =>
        {
            await RefreshAsync();
        });

        /// <summary>
        /// A group result clears or sets the filter group and then reloads programs. A program
        /// result only stores Program, with no reload. Results from any other caller are ignored.
        /// </summary>
        public async void OnActionResult<T>(object caller, T result)
        {
            if (caller is GroupView)
            {
                OnSelectedGroupResult(result);
                await RefreshAsync();
            }
            else if (caller is ProgramView)
            {
                OnSelectedProgramResult(result);
            }
        }

        public bool IsLockAllowed => true;

        public NewHeadCountPage(DateTime selectedDate, string actionName)
        {
            this.actionName = actionName;
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against this HeadCountModel. ItemSelected and OnConfirmCreation both read its Name.
            BindingContext = new HeadCountModel();
            this.selectedDate = selectedDate;
            InitializeComponent();
            FilterBLL filterBLL = new FilterBLL();
            // Starts from the app-wide filter's Basic and OrgGroup values.
            filterViewModel = new FilterViewModel(App.CurrentFilter.Basic, App.CurrentFilter.OrgGroup);
            groupView.ActionResult = this;
            groupView.BindingContext = filterViewModel;
            genderView.BindingContext = filterViewModel;
            ageView.BindingContext = filterViewModel;
            genderView.OnGenderChanged = OnFilterActionCompleted;
            ageView.OnActionCompleted = OnFilterActionCompleted;
            // Not awaited, so the constructor returns before the program list has loaded.
            _ = LoadProgramUI();
        }

        public string ItemSelected
        {
            get { return (BindingContext as HeadCountModel).Name; }
            set { (BindingContext as HeadCountModel).Name = value; }
        }

        public async Task RefreshAsync()
        {
            // Property-change notification for Program is raised only when no program is selected,
            // and before the reload.
            if (Program == null)
            {
                OnPropertyChanged("Program");
            }
            await LoadProgramUI();
        }

        public Task OnItemSelectedCallback()
        {
            // Returns a task that does nothing.
            return Task.Run(() => { });
        }

        async void Name_Tapped(object sender, EventArgs e)
        {
            // Passes this page, an ISelectable<string>, together with a reference type derived
            // from actionName.
            var siteReferencePage = new SiteReferencePage(ReferenceType.GetHeadCountName(actionName), this);
            await Navigation.PushAsync(siteReferencePage);
        }
        public async void OnConfirmCreation(object sender, EventArgs e)
        {
            HeadCountBLL headCountBLL = new HeadCountBLL();
            HeadCountModel headCountData = BindingContext as HeadCountModel;
            // Program is checked before the name. Each failed check shows an alert and returns
            // without creating anything.
            if(Program == null)
            {
                await DisplayAlert(AppResources.alert, AppResources.alertAvailableProgram, AppResources.alertOk);
                return;
            }
            if (string.IsNullOrEmpty(headCountData.Name))
            {
                await DisplayAlert(AppResources.alert, AppResources.alertHeadCountNameRequired, AppResources.alertOk);
                return;
            }
            // The filter passed here is a new FilterModel holding the current Basic and Group
            // values.
            HeadCountModel headCount = await headCountBLL.Create(selectedDate,program,new FilterModel()
            {
                Basic = filterViewModel.Basic,
                OrgGroup = filterViewModel.Group
            }, headCountData.Name,actionName);
            if (headCount != null)
            {
                // Pushing the new page and then removing this one means going back skips the
                // create form.
                await Navigation.PushAsync(new Version1.HeadCountTabPage(actionName, selectedDate, headCount.Id, headCount.Guid, headCount.HeadCountLines));
                Navigation.RemovePage(this);
            }
            else
            {
                ToastUtil.ShowError(AppResources.errorHeadCountNotCreated);
            }
        }
        private void OnSelectedGroupResult<T>(T result)
        {
            // A null or default result clears the group. A non-null value that is not an OrgGroup
            // leaves the group unchanged.
            if (!EqualityComparer<T>.Default.Equals(result, default(T)))
            {
                if (result is OrgGroup)
                {
                    filterViewModel.Group = result as OrgGroup;
                }
            }
            else
            {
                filterViewModel.Group = null;
            }
        }
        private void OnSelectedProgramResult<T>(T result)
        {
            if (!EqualityComparer<T>.Default.Equals(result, default(T)))
            {
                // Both branches assign to the ProgramModel property. A non-null result of any
                // other type leaves Program as it was.
                if (result is SessionModel)
                {
                    Program = result as SessionModel;
                }
                else if (result is ProgramModel)
                {
                    Program = result as ProgramModel;
                }
            }
            else
            {
                Program = null;
            }
        }

        /// <summary>
        /// The cell is added before loading and gets its view only after LoadData finishes, so a
        /// cell still loading has no view to clear. The current selection goes to the new view, and
        /// the program it returns replaces it.
        /// </summary>
        async Task LoadProgramUI()
        {
            // On Android only, each existing program view's StackLayout children are cleared
            // before the cells are dropped.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                foreach (ViewCell cell in programSection)
                {
                    ((cell.View as ProgramView)?.Content as StackLayout)?.Children.Clear();
                }
            }
            programSection.Clear();
            var programViewCell = new ViewCell();
            var programView = new ProgramView();
            programView.BindingContext = filterViewModel;
            // Selections made in this ProgramView come back to OnActionResult with the view as
            // caller.
            programView.ActionResult = this;
            programSection.Add(programViewCell);
            await programView.LoadData(actionName,selectedDate, filterViewModel);
            Program = programView.GetUpdatedProgram(Program);
            programViewCell.View = programView;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Paired with the removal in OnDisappearing, so the handler runs only while the page
            // is shown.
            App.CurrentDataStatus.OnAttendanceStatusClicked += OnAttendanceStatusClicked;

        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.CurrentDataStatus.OnAttendanceStatusClicked -= OnAttendanceStatusClicked;
        }

        async void OnAttendanceStatusClicked(object sender, EventArgs e)
        {
            // Hides the attendance status before reloading the program list.
            App.CurrentDataStatus.AttendanceStatusVisibility = false;
            await RefreshAsync();
        }
    }
}
