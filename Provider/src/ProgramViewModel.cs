/*
 * Presents a program, or one of its sessions, as a selectable list row with its counts.
 * DisplayName tells the two apart: a SessionModel shows its own session name, while any other
 * program shows a settable label that starts as "All Sessions".
 */
using System.ComponentModel;

namespace Provider
{
    public class ProgramViewModel: INotifyPropertyChanged
    {
        private ProgramModel model;
        private string displayName = "All Sessions";
        private bool isSelected;

        public ProgramModel Model
        {
            get { return model; }
        }

        public ProgramViewModel(ProgramModel model)
        {
            this.model = model;
        }

        public bool IsSession
        {
            get { return (model is SessionModel); }
        }

        public string ProgramName
        {
            get
            {
                // ProgramName and the count properties read the model directly and need a non-null
                // model; only DisplayName handles null.
                return model.Name;
            }
        }

        public string DisplayName
        {
            get
            {
                if (model is SessionModel)
                {
                    return ((SessionModel)model).SessionName;
                }
                else if (model != null)
                {
                    // A value set through DisplayName appears only here. For a session the setter
                    // still stores it, but the getter keeps returning SessionName.
                    return displayName;
                }
                return "";
            }
            set 
            {
                displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        public int Accounted
        {
            get { return model.AccountedCount; }
        }

        public int Unaccounted
        {
            get { return model.UnaccountedCount; }
        }

        public int Total
        {
            get { return model.TotalCount; }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
