/*
 * Collects the filters for a note about chosen children (days, programmes, a date range, two
 * switches and the note text) and hands them to AttendancesForNotePage. The constructor fills the
 * day and programme button groups. Each group ends in an ALL entry that its click action keeps in
 * step with the other buttons. The child list comes from a MultiSelectionPage that reports back
 * through OnActionResult, which stores SelectedChildren and refreshes DisplayChildrenName. The
 * save command checks all of this state in order before navigating on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class ChildNotePage : ContentPage, IActionResult
    {
        /// <summary>
        /// Day buttons. The last entry is ALL, and the click action finds it by that position.
        /// </summary>
        private ObservableCollection<SelectableViewModel<string>> dayNames;
        private ObservableCollection<SelectableViewModel<string>> programNames;
        /// <summary>
        /// Null until the first non-empty pick in OnActionResult. The save check and the selection
        /// page both treat null as no children.
        /// </summary>
        private ObservableCollection<ChildModel> SelectedChildren;

        public ICommand OnSaveAndFinishCommand
        {
            get
            {
                // A new Command is built on every read of the property.
                return new Command(async obj =>
                {
                    // Only the Model strings of selected entries are kept. With ALL selected, the
                    // array also holds the literal ALL alongside the individual names.
                    var selectedDays = dayNames.Where(x => x.Selected).Select(x => x.Model).ToArray();
                    var selectedPrograms = programNames.Where(x => x.Selected).Select(x => x.Model).ToArray();

                    // Checks run in this order, and the first failure shows one alert and stops.
                    // ToArray does not return null, so only the length test has effect here.
                    if (selectedDays == null || selectedDays.Length == 0)
                    {
                        await DisplayAlert(AppResources.alert, AppResources.errorNoDaySelected, AppResources.alertOk);
                        return;
                    }

                    if (selectedPrograms == null || selectedPrograms.Length == 0)
                    {
                        await DisplayAlert(AppResources.alert, AppResources.errorNoProgramSelected, AppResources.alertOk);
                        return;
                    }

                    // Equal dates pass; only a start after the end is rejected.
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

                    if (SelectedChildren == null || SelectedChildren.Count() <= 0)
                    {
                        await DisplayAlert(AppResources.alert, AppResources.errorNoChildren, AppResources.alertOk);
                        return;
                    }

                    // The next page receives the values as they stand, including the whole
                    // SelectedChildren collection.
                    var attendanceForNote = new AttendancesForNotePage(note.Text, this.switchMarkedAbsent.On, this.switchOverriden.On, this.startDate.Date, this.endDate.Date, SelectedChildren, selectedPrograms, selectedDays);
                    await Navigation.PushAsync(attendanceForNote);
                });
            }
        }

        #region Childen Name
        
        /// <summary>
        /// Starts as the no-children error text, so a bound label shows that text until children
        /// are picked.
        /// </summary>
        private string displayChildrenName = AppResources.errorNoChildren;
        public string DisplayChildrenName
        {
            get
            {
                return displayChildrenName;
            }
            set
            {
                displayChildrenName = value;
                // Raises change notification so bindings to this property refresh.
                OnPropertyChanged("DisplayChildrenName");
            }
        }
        #endregion

        public ChildNotePage()
        {
            InitializeComponent();

            programNames = new ObservableCollection<SelectableViewModel<string>>();
            programNames.Add(new SelectableViewModel<string> { Model = "ASC" });
            programNames.Add(new SelectableViewModel<string> { Model = "BSC" });
            programNames.Add(new SelectableViewModel<string> { Model = "HOL" });
            programNames.Add(new SelectableViewModel<string> { Model = "CLS" });
            programNames.Add(new SelectableViewModel<string> { Model = "SPECIAL" });
            programNames.Add(new SelectableViewModel<string> { Model = "ALL" });
            programs.Name = AppResources.labelProgramme;
            this.programs.ButtonNames = programNames;
            // When ALL is clicked, every other programme takes whatever state ALL has when the
            // action runs. For example, ALL selected marks ASC through SPECIAL selected. Clicking
            // any other button clears ALL, which must stay last because it is found by Count - 1.
            this.programs.ButtonClickedAction = new Action<int>((int index) =>
            {
                var program = programNames[index];
                if (program.Model.Equals("ALL"))
                {
                    foreach (var data in programNames)
                    {
                        if (!data.Model.Equals(program.Model))
                        {
                            if (program.Selected)
                                data.Selected = true;
                            else
                                data.Selected = false;
                        }
                    }
                }
                else
                {
                    programNames[programNames.Count - 1].Selected = false;
                }
            });

            dayNames = new ObservableCollection<SelectableViewModel<string>>();
            dayNames.Add(new SelectableViewModel<string> { Model = "MON" });
            dayNames.Add(new SelectableViewModel<string> { Model = "TUE" });
            dayNames.Add(new SelectableViewModel<string> { Model = "WED" });
            dayNames.Add(new SelectableViewModel<string> { Model = "THU" });
            dayNames.Add(new SelectableViewModel<string> { Model = "FRI" });
            dayNames.Add(new SelectableViewModel<string> { Model = "SAT" });
            dayNames.Add(new SelectableViewModel<string> { Model = "SUN" });
            dayNames.Add(new SelectableViewModel<string> { Model = "ALL" });
            days.Name = AppResources.labelDay;
            this.days.ButtonNames = dayNames;
            // Same ALL rule as the programmes, over seven days plus ALL at index 7.
            this.days.ButtonClickedAction = new Action<int>((int index) =>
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
            });
        }

        public ICommand OnChildSelectionCommand
        {
            get
            {
                return new Command(async obj =>
                {
                    // The item template comes from this page's resources under
                    // childListItemTemplate.
                    var page = new MultiSelectionPage<ChildModel>((DataTemplate)this.Resources["childListItemTemplate"]);
                    page.Title = AppResources.SelectChildren;
                    // Setting ResultAction to this page routes the chosen list back into
                    // OnActionResult.
                    page.ResultAction = this;

                    ChildBLL childBLL = new ChildBLL();
                    var childList = childBLL.GetAll(true);
                    // A child is pre-marked when its Id matches one already in SelectedChildren,
                    // so reopening keeps the earlier picks. On first open SelectedChildren is
                    // null, the ?. yields null, and every child starts unselected.
                    page.LoadData(() => childList.Select(x => new SelectableViewModel<ChildModel> { Model = x, Selected = this.SelectedChildren?.Where(y => y.Id == x.Id).FirstOrDefault() != null }).ToList());

                    await Navigation.PushAsync(page);
                });
            }
        }


        /// <summary>
        /// Only results whose caller is a MultiSelectionPage&lt;ChildModel&gt; are handled; any
        /// other caller is ignored.
        /// </summary>
        public async void OnActionResult<T>(object caller, T result)
        {
            if (caller is MultiSelectionPage<ChildModel>)
            {
                var selectedList = result as IList<ChildModel>;
                // An empty pick shows an alert and leaves the selection page open, keeping the
                // previous SelectedChildren.
                if (selectedList.Count() <= 0)
                {
                    await DisplayAlert(AppResources.alert, AppResources.errorNoChildren, AppResources.alertOk);
                    return;
                }
                SelectedChildren = new ObservableCollection<ChildModel>(selectedList);
                // Display names are joined with a comma and no space, so two children shown as A
                // and B produce A,B.
                DisplayChildrenName = string.Join(",", SelectedChildren.Select(x => x.DisplayName).AsEnumerable());
                await Navigation.PopAsync();
            }
        }
    }
}
