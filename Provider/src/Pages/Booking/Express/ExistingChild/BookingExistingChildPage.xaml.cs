using Provider.Pages.Booking.Express.ExistingChild.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Pages.Booking.Express.ExistingChild
{
    /// <summary>
    /// Express booking of existing children: the site, the chosen sessions and the chosen
    /// children, then Book. The pickers take their row templates from this page's resources.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingExistingChildPage : ContentPage
    {
        public BookingExistingChildPage()
        {
            InitializeComponent();
            BindingContext = new BookingExistingChildViewModel(Navigation, Resources);
        }
    }
}
