// Stand-in for the Rg.Plugins.Popup plug-in: a popup page is a ContentPage that PopupNavigation shows above the app.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        /// <summary>
        /// Back closes the popup unless the popup handles it (PopupNavigation, not the app's modal stack).
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}
