using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider.Version1
{
    /// <summary>
    /// Every staff member's clockings for one day, as the server holds them, grouped per staff
    /// member.
    /// </summary>
    public class ShowAllClockInfoViewModel : INotifyPropertyChanged
    {
        ObservableCollection<GroupViewModel<object>> data = new ObservableCollection<GroupViewModel<object>>();

        public ObservableCollection<GroupViewModel<object>> Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
                OnPropertyChanged("HasNoData");
            }
        }

        public bool HasNoData
        {
            get { return data.Count == 0; }
        }

        public string NoDataMessage
        {
            get { return AppResources.NoStaffClocking; }
        }

        /// <summary>
        /// Disables content while the day loads; a second call while one runs is ignored.
        /// </summary>
        public async Task LoadData(View content, DateTime day)
        {
            await App.GlobalLayout.PreventMultiClicking(content, async () =>
            {
                Data = await new Business.Staff().GetStaffClockingDetail(day, Settings.CurrentSiteId);
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
