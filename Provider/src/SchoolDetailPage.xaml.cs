/*
 * Looks up one school for the current site and binds an anonymous object of its display fields
 * before the XAML is built. The address joins the non-empty parts among Address, Suburb and City
 * with ", "; for example, "A", empty and "C" give "A, C". If no school is found, the binding
 * context is left unset.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchoolDetailPage : ContentPage, ILockable
    {
        private int schoolId;

        public bool IsLockAllowed
        {
            get
            {
                return true;
            }
        }

        public SchoolDetailPage(int schoolId)
        {
            var bll = new SchoolBLL();
            var item = bll.GetSingle(schoolId, Settings.CurrentSiteId);
            if (item != null)
            {
                BindingContext = new
                {
                    Name = item.Name,
                    Address = string.Join(", ", new[] { item.Address, item.Suburb, item.City }.Where(x => !string.IsNullOrEmpty(x))),
                    Email = item.Email,
                    Notes = item.Notes,
                    PhoneNumber = item.PhoneNumber,
                    PickupLocation = item.PickUpLocation,
                    CanPickUp = item.CanPickUp
                };
            }

            InitializeComponent();
        }
    }
}
