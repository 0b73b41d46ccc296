/*
 * Full-screen black page that holds image bytes for cropping; when it is left after a crop, it
 * reports the cropped bytes to OnAction.
 */
using Xamarin.Forms;

namespace Provider
{
    public class ImageCropPage : ContentPage
    {
        public byte[] Image = null;
        public byte[] croppedImage = null;
        public IActionResult OnAction;
        public bool DidCrop = false;

        public ImageCropPage(byte[] imageAsByte)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.Black;
            Image = imageAsByte;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving while DidCrop is false reports nothing, so cancelling produces no callback
            // at all.
            if (DidCrop)
            {
                OnAction?.OnActionResult(this, croppedImage);
            }
        }
    }
}
