using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Provider
{
    /// <summary>
    /// Base of the view models that tell bound views of property changes.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
