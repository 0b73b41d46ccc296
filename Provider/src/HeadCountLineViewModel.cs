/*
 * Wraps one head-count line for a child so that a list row can bind its name, note, photo,
 * temperature, classroom and a numeric status. Name and note edits are written into the wrapped
 * HeadCountLineModel. The optional ChildModel supplies only the classroom and the site id used
 * when the accounted flag is toggled. One constructor adopts an existing line; the other builds a
 * fresh unsaved line from a head count and a child.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider
{
    public class HeadCountLineViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// Values returned by HeadCountLineStatus; a note outranks the accounted flag.
        /// </summary>
        const int StatusUnAccounted = 0;
        const int StatusAccounted = 1;
        const int StatusHasNote = 2;

        ChildModel child;
        public ChildModel Child
        {
            get { return child; }
            set { child = value; }
        }
        /// <summary>
        /// Read from the line rather than from Child, so it works when Child is null.
        /// </summary>
        public Int32? ChildId => HeadCountLine.ChildId;
        public string ChildName 
        {
            get
            {
                return HeadCountLine.ChildName;
            }
            set
            {
                HeadCountLine.ChildName = value;
                OnPropertyChanged("ChildName");
            }
        }
        public string Note
        {
            get
            {
                return HeadCountLine.Notes;
            }
            set
            {
                HeadCountLine.Notes = value;
                OnPropertyChanged("Note");
                // IsNoteVisible is derived from Note, so it is refreshed together with it.
                OnPropertyChanged("IsNoteVisible");
            }
        }

        public bool IsNoteVisible
        {
            get
            {
                return !string.IsNullOrEmpty(Note);
            }
        }

        public int HeadCountLineStatus
        {
            get 
            {
                // Example: an accounted line with a note returns 2, the same line with an empty
                // note returns 1, and an unaccounted line with no note returns 0.
                if(!string.IsNullOrEmpty(Note))
                {
                    return StatusHasNote;
                }

                if(HeadCountLine.IsAccounted)
                {
                    return StatusAccounted;
                }

                return StatusUnAccounted;
            }
        }
        public HeadCountLineModel HeadCountLine { get; private set; }
        public ImageSource Source
        {
            get
            {
                // Uses the locally stored profile photo when the line names one, and the bundled
                // thumbnail otherwise.
                if(!string.IsNullOrEmpty(HeadCountLine.ChildPhoto))
                {
                    return ImageSource.FromFile(MediaStorage.GetLocalFilePath(MediaStorage.Type.ChildProfile, HeadCountLine.ChildPhoto));
                }
                return Constants.ResProfileThumbnail;
            }
        }

        public string TemperatureIcon
        {
            get { return "ic_action_t_normal.png"; }
        }

        public string TemperatureStr
        {
            get
            {
                // Empty when no temperature is recorded; otherwise the value's ToString followed
                // by ºC.
                return (HeadCountLine.Temperature.HasValue) ? string.Format("{0}ºC", HeadCountLine.Temperature.ToString()) : string.Empty;
            }
        }

        public bool HasClass
        {
            get
            {
                // Lines built by the second constructor have no Child, so for them these
                // properties report no class.
                if (Child == null) return false;
                if (string.IsNullOrEmpty(Child.Classroom)) return false;
                return true;
            }
        }

        public string Class
        {
            get
            {
                if (Child == null) return string.Empty;
                return Child.Classroom;
            }
        }

        public HeadCountLineViewModel(string hcGuid, ChildModel child, HeadCountLineModel hcl)
        {
            Child = child;
            // The given model is kept, not copied, so the Guid and HeadCountGuid set below also
            // change the caller's object.
            HeadCountLine = hcl;
            // An existing Guid is kept so a saved line keeps its identity; only a line without one
            // gets a new Guid.
            HeadCountLine.Guid = string.IsNullOrEmpty(hcl.Guid) ? Guid.NewGuid().ToString() : hcl.Guid;
            HeadCountLine.HeadCountGuid = hcGuid;
        }

        public HeadCountLineViewModel(HeadCountModel headCount, ChildModel childModel)
        {
            // A new line has Id 0, IsDirty true, is not accounted, has empty notes, and is stamped
            // with the current user's name and the site's local time. AttendanceId comes from the
            // child's first attendance entry, so childModel.AttendanceList must hold at least one
            // entry.
            HeadCountLine = new HeadCountLineModel
            {
                Id = 0,
                Guid = Guid.NewGuid().ToString(),
                IsDirty = true,
                IsAccounted = false,
                IsActive = true,
                ChildId = childModel.Id,
                ChildName = childModel.DisplayName,
                ChildPhoto = childModel.PhotoName,
                HeadCountBy = App.CurrentUser.DisplayName,
                HeadCountOn = DateTimeCenter.GetSiteTime(headCount.SiteId),
                AttendanceId = childModel.AttendanceList[0].Id,
                HeadCountGuid = headCount.Guid,
                HeadCountId = headCount.Id,
                Notes = ""
            };
        }

        /// <summary>
        /// Stores what SetAccounted returns, so the flag follows the saved result rather than
        /// toggle. Uses Child's SiteId, or the current site for a line without its child.
        /// </summary>
        public async Task ToggleAccounted(bool toggle)
        {
            HeadCountLineBLL hclBLL = new HeadCountLineBLL();
            HeadCountLine.IsAccounted = await hclBLL.SetAccounted(child?.SiteId ?? Settings.CurrentSiteId, HeadCountLine, toggle);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
