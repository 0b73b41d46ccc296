using System.Collections.ObjectModel;
using System.Windows.Input;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Provider
{
    /// <summary>
    /// One staff row on the clock in/out page: the staff member, their roster entries and their
    /// emergency contact.
    /// </summary>
    public class StaffViewModel
    {
        public StaffModel Model { get; }

        public ObservableCollection<ClockInOutViewModel> ClockInOutViewModel { get; set; }

        public StaffViewModel(StaffModel model)
        {
            Model = model;
        }

        public string DisplayName
        {
            get { return string.Format("{0} {1}", Model.FirstName, Model.LastName); }
        }

        public string EmergencyContactName
        {
            get { return string.Format("{0} {1}", Model.EmergencyFirstName, Model.EmergencyLastName); }
        }

        public string EmergencyMobile
        {
            get { return Model.EmergencyMobile; }
        }

        /// <summary>
        /// The other relation's text stands in for the relation when it is given.
        /// </summary>
        public string EmergencyRelation
        {
            get { return string.IsNullOrEmpty(Model.EmergencyOtherRelation) ? Model.EmergencyRelation : Model.EmergencyOtherRelation; }
        }

        public ICommand DislayEmergencyContactCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await PopupNavigation.Instance.PushAsync(new StaffEmergencyContactPopup(this));
                });
            }
        }
    }
}
