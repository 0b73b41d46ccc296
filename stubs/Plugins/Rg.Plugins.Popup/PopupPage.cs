// Stand-in for the Rg.Plugins.Popup plug-in: a popup page is a ContentPage that PopupNavigation shows above the app.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}
