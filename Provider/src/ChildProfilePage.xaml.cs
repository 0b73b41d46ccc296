using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    /// <summary>
    /// The Profile tab of the child information page: the child's profile fields, read only.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChildProfilePage : ContentPage
    {
        public ChildProfilePage(ChildModel child)
        {
            InitializeComponent();
            BindingContext = child;
        }
    }
}
