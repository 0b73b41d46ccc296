/*
 * Backs one tab of a head count. LoadData filters the shared line list by IsAccounted for this
 * tab's mode, pairs each line with its child from the selected date's child list, sorts by child
 * name and publishes the result. The search command filters that cached result without reloading.
 * Accept, undo and absent all call ToggleAccounted on a line and then LoadData, so the list is
 * rebuilt from the lines' current flags. The absent path stores the line, pushes SiteReferencePage
 * with this view model, and finishes in OnItemSelectedCallback using ItemSelected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Provider.Version1
{
    /// <summary>
    /// One tab of a head count: the lines of the given mode (unaccounted or accounted), sorted by
    /// name, with the row actions. Both tabs share the same line list.
    /// </summary>
    public class ShowAllHeadCountLinesViewModel : BaseViewModel, ISelectable<string>
    {
        public enum Mode { Unaccounted, Accounted }

        public Mode mode;

        public DateTime SelectedDate { get; set; }

        private string actionName;
        /// <summary>
        /// Held by reference, not copied, so each LoadData reads the lines' current IsAccounted
        /// values.
        /// </summary>
        private IList<HeadCountLineModel> lines;
        /// <summary>
        /// Holds this mode's lines before any search; the search always filters from here.
        /// </summary>
        private IList<HeadCountLineViewModel> modeLines = new List<HeadCountLineViewModel>();
        private HeadCountLineViewModel selectedAbsent;

        private ObservableCollection<HeadCountLineViewModel> headCountLines = new ObservableCollection<HeadCountLineViewModel>();
        public ObservableCollection<HeadCountLineViewModel> HeadCountLines
        {
            get { return headCountLines; }
            set
            {
                headCountLines = value;
                // The collection is replaced rather than changed, so both notifications are raised
                // here. IsEmpty is included because it derives from the collection.
                OnPropertyChanged("HeadCountLines");
                OnPropertyChanged("IsEmpty");
            }
        }

        public bool IsEmpty => HeadCountLines.Count == 0;

        public string ItemSelected { get; set; }

        public ShowAllHeadCountLinesViewModel(Mode mode, string actionName, DateTime selectedDate, int hcId, string hcGuid, IList<HeadCountLineModel> vmLines)
        {
            this.mode = mode;
            this.actionName = actionName;
            this.SelectedDate = selectedDate;
            this.lines = vmLines;
        }

        /// <summary>
        /// Wraps the lines of this mode with the children of the selected date.
        /// </summary>
        public async Task LoadData()
        {
            var children = await DataManager.Instance.GetChildList(SelectedDate);
            // A line whose child is not in the date's list gets a null child from FirstOrDefault.
            modeLines = lines.Where(x => mode == Mode.Accounted ? x.IsAccounted : !x.IsAccounted)
                .Select(x => new HeadCountLineViewModel(x, children.Where(c => c.Id == x.ChildId).FirstOrDefault()))
                .OrderBy(x => x.ChildName)
                .ToList();
            HeadCountLines = new ObservableCollection<HeadCountLineViewModel>(modeLines);
        }

        public ICommand OnAcceptCommand => new Command(async (object obj) =>
        {
            await App.GlobalLayout.PreventMultiClicking(null, async () =>
            {
                await ((HeadCountLineViewModel)obj).ToggleAccounted(true);
                await LoadData();
            });
        });

        public ICommand OnUndoCommand => new Command(async (object obj) =>
        {
            await App.GlobalLayout.PreventMultiClicking(null, async () =>
            {
                await ((HeadCountLineViewModel)obj).ToggleAccounted(false);
                await LoadData();
            });
        });

        /// <summary>
        /// Asks for an absent reason; OnItemSelectedCallback then notes it and accepts the line.
        /// </summary>
        public ICommand OnAbsentCommand => new Command(async (object obj) =>
        {
            // Kept so that OnItemSelectedCallback knows which line the chosen reason belongs to.
            selectedAbsent = (HeadCountLineViewModel)obj;
            var page = new SiteReferencePage(ReferenceType.GetAbsentReason(actionName), this);
            await Application.Current.MainPage.Navigation.PushAsync(page);
        });

        /// <summary>
        /// Every word typed must appear in the child's name.
        /// </summary>
        public ICommand OnTextChangedCommand => new Command((object obj) =>
        {
            var text = obj as string;
            if (string.IsNullOrEmpty(text))
            {
                HeadCountLines = new ObservableCollection<HeadCountLineViewModel>(modeLines);
                return;
            }
            // Splits on single spaces and matches each word case-insensitively as a substring.
            // Typing "ab cd" keeps any name containing both "ab" and "cd", in any order. A double
            // space gives an empty word, which every name contains.
            var words = text.ToLower().Split(' ');
            HeadCountLines = new ObservableCollection<HeadCountLineViewModel>(
                modeLines.Where(x => words.All(word => x.ChildName.ToLower().Contains(word))));
        });

        public async Task OnItemSelectedCallback()
        {
            await App.GlobalLayout.PreventMultiClicking(null, async () =>
            {
                // The reason is set on the line before the line is toggled to accounted and the
                // list is reloaded.
                selectedAbsent.Note = ItemSelected;
                await selectedAbsent.ToggleAccounted(true);
                await LoadData();
            });
        }
    }
}
