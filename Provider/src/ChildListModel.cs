/*
 * Same shape as BaseListModel, fixed to RollCallViewModel items. The constructor copies the given
 * list into an ObservableCollection exposed as Models, and PropertyChanged fires only when Models
 * itself is replaced.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
namespace Provider
{
	public class ChildListModel : INotifyPropertyChanged
    {
		public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<RollCallViewModel> _models;
        public ObservableCollection<RollCallViewModel> Models
		{
			get { return _models; }
			set
			{
                _models = value;
				OnPropertyChanged("Models");
			}
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged == null)
				return;

			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

        /// <summary>
        /// Takes a one-time copy; a null list throws during enumeration, and later changes to the
        /// source list are not reflected.
        /// </summary>
        public ChildListModel(IList<RollCallViewModel> models)
		{	
			Models = new ObservableCollection<RollCallViewModel>();
            foreach(RollCallViewModel model in models)
            {
                Models.Add(model);
            }
		}

    }
}
