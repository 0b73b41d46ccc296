/*
 * Generic list holder: it copies a given list into an ObservableCollection that views can bind to
 * as Models. It raises PropertyChanged only when the whole collection is replaced; adding or
 * removing items is reported by the collection itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
namespace Provider
{
    public class BaseListModel <T> : INotifyPropertyChanged
    {
		public event PropertyChangedEventHandler PropertyChanged;
        public ObservableCollection<T> _models;
        public ObservableCollection<T> Models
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
        /// Copies the items once, so later changes to the passed list are not seen. A null list
        /// throws when the foreach enumerates it.
        /// </summary>
        public BaseListModel(IList<T> models)
		{	
			Models = new ObservableCollection<T>();
            foreach(T model in models)
            {
                Models.Add(model);
            }
		}

    }
}
