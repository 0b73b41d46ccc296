/*
 * Display wrapper for one ClassroomModel in a selectable list. The name and the three count
 * properties read straight from the model. Only DisplayName and IsSelected raise change
 * notifications, so updated counts appear only when a binding re-reads them.
 */
using System.ComponentModel;

namespace Provider
{
    public class ClassroomViewModel : INotifyPropertyChanged
    {
        private ClassroomModel model;
        private bool isSelected;

        public ClassroomModel Model
        {
            get { return this.model; }
        }
        /// <summary>
        /// Shown until something sets DisplayName; it is independent of the model's Name, which
        /// ProgramName returns.
        /// </summary>
        private string displayName = "All Sessions";

        public ClassroomViewModel(ClassroomModel model)
        {
            this.model = model;

        }

        public string ProgramName { get { return this.model.Name; } }
        public string DisplayName
        {
            get { return this.displayName; }
            set
            {
                this.displayName = value;
                this.OnPropertyChanged("DisplayName");
            }
        }


        /// <summary>
        /// These read the model on each access and raise no notification when the model changes.
        /// </summary>
        public int Accounted { get { return this.model.AccountedCount; } }
        public int Unaccounted { get { return this.model.UnaccountedCount; } }
        public int Total { get { return this.model.TotalCount; } }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                this.isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
