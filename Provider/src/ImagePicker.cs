/*
 * Lets the user pick a photo and hands its bytes to OnImagePicked. On Android the user chooses
 * camera or gallery, and the image goes through ImageCropPage, which reports the cropped bytes
 * back through OnActionResult. On iOS the camera always opens, and the image bytes are sent
 * directly. ChooseMedia only starts these flows on the main thread, so it completes before any
 * image arrives, and cancellation or unavailable media reports nothing.
 */
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider
{
    public class ImagePicker : IActionResult
    {
        /// <summary>
        /// Receives the final image bytes, with this picker as the caller; while it is null,
        /// results are dropped.
        /// </summary>
        public IActionResult OnImagePicked { get; set; }

        /// <summary>
        /// The last image handed to OnImagePicked, either read directly or received from the crop
        /// page.
        /// </summary>
        byte[] croppedImage;

        public ImagePicker()
        {

        }

        /// <summary>
        /// Pics the image.
        /// </summary>
        /// <returns>The image.</returns>
        public async Task ChooseMedia()
        {
            // Initialize is awaited before the platform checks and the camera or gallery calls
            // below.
            await CrossMedia.Current.Initialize();

            if (CrossDeviceInfo.Current.Platform == Platform.Android)
            {
                var actions = new string[] { AppResources.actionTakePhoto, AppResources.actionGallery };
                // Cancelling or dismissing the sheet gives a result that matches neither action,
                // so nothing happens. Platforms other than Android and iOS get no action at all.
                var result = await Application.Current.MainPage.DisplayActionSheet(AppResources.alertActionQuestion, AppResources.alertCancel, null, actions);
                if (actions[0].Equals(result))
                {
                    TakePhoto();
                }
                else if (actions[1].Equals(result))
                {
                    SelectPhoto();
                }
            }
            else if (CrossDeviceInfo.Current.Platform == Platform.iOS)
            {
                TakePhoto();
            }
        }

        /// <summary>
        /// Opens the camera and returns with a byte buffer.
        /// </summary>
        /// <returns>The photo.</returns>
        private void TakePhoto()
        {
            // Runs on the main thread and is not awaited by ChooseMedia. A missing camera or a
            // cancelled capture, which gives a null file, ends without any callback.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (CrossMedia.Current.IsCameraAvailable)
                {
                    StoreCameraMediaOptions options = new StoreCameraMediaOptions();

                    // Camera photos use medium size at quality 92, the same as gallery picks; only
                    // the camera options ask for cropping.
                    options.AllowCropping = true;
                    options.PhotoSize = PhotoSize.Medium;
                    options.CompressionQuality = 92;

                    var file = await CrossMedia.Current.TakePhotoAsync(options);

                    if (file != null)
                    {
                        if (CrossDeviceInfo.Current.Platform == Platform.Android)
                        {
                            await GetImageFromCropper(file);
                        }
                        else if (CrossDeviceInfo.Current.Platform == Platform.iOS)
                        {
                            GetDirectImageData(file);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Opens the photo gallery and returns a byte buffer
        /// </summary>
        /// <returns>The photo.</returns>
        private void SelectPhoto()
        {
            // Gallery counterpart of TakePhoto. An unsupported picker or a cancelled pick ends
            // without any callback.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (CrossMedia.Current.IsPickPhotoSupported)
                {
                    PickMediaOptions options = new PickMediaOptions();
                    options.PhotoSize = PhotoSize.Medium;
                    options.CompressionQuality = 92;

                    var file = await CrossMedia.Current.PickPhotoAsync(options);
                    if (file != null)
                    {
                        if (CrossDeviceInfo.Current.Platform == Platform.Android)
                        {
                            await GetImageFromCropper(file);
                        }
                        else if (CrossDeviceInfo.Current.Platform == Platform.iOS)
                        {
                            GetDirectImageData(file);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Reads the whole stream in one Read call. A zero-byte read reports an empty array,
        /// otherwise the buffer is reported.
        /// </summary>
        private void GetDirectImageData(MediaFile file)
        {
            using (Stream stream = file.GetStream())
            {
                croppedImage = new byte[stream.Length];

                if (stream.Read(croppedImage, 0, croppedImage.Length) == 0)
                {
                    OnImagePicked?.OnActionResult(this, new byte[] { });
                }
                else
                {
                    OnImagePicked?.OnActionResult(this, croppedImage);
                }
            }
        }

        private async Task GetImageFromCropper(MediaFile file)
        {
            using (Stream stream = file.GetStream())
            {
                // Create a new byte array to store all the raw image data
                // from the filestream
                var fileByte = new byte[stream.Length];

                // Read in all the data from the filestream, checking
                // that we didn't get an error
                if (stream.Read(fileByte, 0, fileByte.Length) > 0)
                {
                    // The crop page gets the raw bytes and takes this picker as its OnAction
                    // target, so its result comes back through OnActionResult below. A read of
                    // zero bytes opens no page.
                    ImageCropPage imageCropPage = new ImageCropPage(fileByte);
                    imageCropPage.OnAction = this;
                    await Application.Current.MainPage.Navigation.PushModalAsync(imageCropPage);
                }
            }
        }

        public void OnActionResult<T>(object caller, T result)
        {
            // Results from other callers are ignored. A result that is not a byte array becomes
            // null through the as cast and is still forwarded.
            if (caller is ImageCropPage)
            {
                croppedImage = result as byte[];
                OnImagePicked?.OnActionResult(this, croppedImage);
            }
        }
    }
}
