/*
 * Wraps any model with a selected flag and a signed flag for a checklist row, plus a background
 * color that follows the selection.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Provider
{
    public class SelectableViewModel<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) 
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public T Model { get; set; }

        bool selected;
        public bool Selected 
        { 
            get 
            {
                return selected;
            }
            set
            {
                selected = value;
                OnPropertyChanged("Selected");
                // SelectedColor is computed from Selected, so its change is raised here too; it
                // returns one color when selected and another otherwise.
                OnPropertyChanged("SelectedColor");
            }
        }

        bool isSigned;
        public bool IsSigned
        {
            get
            {
                return isSigned;
            }
            set
            {
                isSigned = value;
                OnPropertyChanged("IsSigned");
            }
        }

        public Color SelectedColor
        {
            get
            {
                return (Selected) ? Color.FromHex("#94C4EA") : Color.FromHex("#E4E4E4");
            }
        }
    }
}
