/*
 * Base for models that show a busy state: setting IsLoading stores the flag and raises its change
 * notification. OnPropertyChanged is protected and virtual, so subclasses can raise notifications
 * for their own properties through the same event.
 */
using System.ComponentModel;
namespace Provider
{
    public class BaseModel : INotifyPropertyChanged
    {
        protected bool isLoading;
        public bool IsLoading
        {
            set {
                this.isLoading = value;
                OnPropertyChanged("IsLoading");
            }
            get
            {
                return this.isLoading;
            }
        }


		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}




    }
}
