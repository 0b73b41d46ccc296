using Xamarin.Forms;

namespace Provider
{
    /// <summary>
    /// The home page's tile button: an image button whose corner radius, image and padding are set
    /// by MainPage.
    /// </summary>
    public class CustomButton : Button
    {
    }
}
