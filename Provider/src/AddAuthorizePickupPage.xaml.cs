/*
 * Adds a new authorized pickup contact for a child and optionally gives it a profile photo. Saving
 * first posts the bound form to the server, stores the returned contact locally and swaps the view
 * model's Contact and ChildContact for the server copies. It then asks whether to add a photo. If
 * the user agrees, it assigns a new filename and opens the image picker. The picked bytes come
 * back through OnActionResult and are uploaded, saved to local media storage and persisted with
 * the contact. Completion goes through SaveSuccess, which reports the contact to OnAction and pops
 * the page.
 */
using System;
using Xamarin.Forms;
using System.Windows.Input;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using System.Linq;
using Newtonsoft.Json;
using System.IO;

namespace Provider
{
    public partial class AddAuthorizePickupPage : ContentPage, IActionResult, ILockable
    {
        private ImagePicker imagePicker;

        public bool IsLockAllowed
        {
            get { return true; }
        }

        public IActionResult OnAction { get; set; }

        public ICommand OnSaveAndFinishCommand => new Command(async (object obj) =>
        {
            App.GlobalLayout.IsLoading = true;
            var model = (AuthorizedPickupViewModel)BindingContext;

            // The check fails only when both names are empty, so a first name or a last name alone
            // is enough.
            if (string.IsNullOrEmpty(model.FirstName) && string.IsNullOrEmpty(model.LastName))
            {
                App.GlobalLayout.IsLoading = false;
                await DisplayAlert(AppResources.alert, AppResources.alertFirstNameAndLastNameRequired, AppResources.alertOk);
                return;
            }

            // SendFormData returns false for a contact that already has an Id, so in that case the
            // command only clears the loading flag and the page stays open.
            var resultForm = await SendFormData();
            if (resultForm)
            {
                var resultDecision = await DisplayAlert(AppResources.alert, AppResources.alertProfileImage, AppResources.alertYes, AppResources.alertNo);
                // The non-short-circuit & evaluates both sides. When the user answers yes but
                // Contact is null, neither branch runs and the page stays open.
                if (model.Contact != null & resultDecision)
                {
                    // The name is set before picking so that the server upload and the local media
                    // save both use the same PhotoName.
                    var filename = $"{MediaStorage.GenerateNewFilename()}.png";
                    model.Contact.PhotoName = filename;
                    OnChangeProfileImageCommand.Execute(null);
                }

                else if(!resultDecision)
                {
                    await SaveSuccess();
                }
            }

            // This runs as soon as the picker opens. The upload happens later through
            // OnActionResult, which sets and clears the loading flag itself.
            App.GlobalLayout.IsLoading = false;
        });

        public ICommand OnChangeProfileImageCommand => new Command(async (object obj) =>
        {
            await imagePicker.ChooseMedia();
        });

        public AddAuthorizePickupPage(AuthorizedPickupViewModel model)
        {
            // The picker hands its result back by calling OnActionResult on this page.
            imagePicker = new ImagePicker();
            imagePicker.OnImagePicked = this;

            BindingContext = model;

            InitializeComponent();
        }

        /// <summary>
        /// Only byte arrays from the ImagePicker are handled, and an empty array is ignored,
        /// leaving the image and the contact unchanged.
        /// </summary>
        public async void OnActionResult<T>(object caller, T result)
        {
            if (caller is ImagePicker && result is byte[])
            {
                byte[] croppedImage = result as byte[];
                if (croppedImage.Count() > 0)
                {
                    // The factory builds a fresh MemoryStream each time the source is read, so the
                    // image can be loaded more than once.
                    profileImage.Source = ImageSource.FromStream(() => { return new MemoryStream(croppedImage); });
                    await HandleProfileImageUpload(croppedImage);
                }
            }
        }

        /// <summary>
        /// On failure the user can retry, which calls this method again with the same bytes until
        /// it succeeds or the user skips. Each nested call clears IsLoading when it returns.
        /// </summary>
        private async Task HandleProfileImageUpload(byte[] data)
        {
            App.GlobalLayout.IsLoading = true;

            var model = (AuthorizedPickupViewModel)BindingContext;

            var profileImageResult = await SendProfileImage(data);

            if (profileImageResult)
            {
                // The server upload has already succeeded here. If the local save returns no
                // filename, PhotoName is cleared so the stored contact does not name a file that
                // is missing on the device.
                var filename = await MediaStorage.GetInstance(MediaStorage.Type.ContactProfile).SaveFile(data, model.Contact.PhotoName);
                if (string.IsNullOrEmpty(filename))
                {
                    model.Contact.PhotoName = null;
                }
                DataManager.Instance.SaveOrUpdate<Contact>(model.Contact);
                await SaveSuccess();
            }
            else
            {
                if (await DisplayAlert(AppResources.alert, AppResources.errorUploadProfileImage, AppResources.alertRetry, AppResources.alertSkip))
                {
                    await HandleProfileImageUpload(data);
                }
                else
                {
                    await SaveSuccess();
                }
            }

            App.GlobalLayout.IsLoading = false;
        }

        private async Task<bool> SendFormData()
        {
            var model = ((AuthorizedPickupViewModel)BindingContext);

            // Only a contact without a server Id (Id <= 0) is posted. The returned data replaces
            // the model's contact, so the photo upload later has a real Id.
            if (model.Contact.Id <= 0)
            {
                var commonResult = await model.SendAuthorizedPickup(Constants.PathNewAuthorizedPickup);

                if (commonResult.IsSuccess)
                {
                    var childBLL = new ChildBLL();

                    childBLL.InsertContact(commonResult.Data);

                    model.Contact = commonResult.Data.GetContact();
                    // This picks the returned child link whose ChildId matches the model's
                    // ChildId.
                    model.ChildContact = commonResult.Data.Children.FirstOrDefault(x => x.ChildId == model.ChildId).GetChildContact();

                    BindingContext = model;

                    return true;
                }
                else
                {
                    ToastUtil.ShowError(commonResult.ErrorMessage);
                    return false;
                }
            }

            return false;
        }

        private async Task<bool> SendProfileImage(byte[] data)
        {
            var model = (AuthorizedPickupViewModel)BindingContext;

            // The image travels base64-encoded in DataUri, tagged with the contact's Id and the
            // contact entity type.
            return await HttpUtil.Upload(new ProfileImageModel { Url = Constants.PathUploadProfile,
                    EntityId = model.Contact.Id, EntityType = Constants.EntityContact, DataUri = Convert.ToBase64String(data), FileName = model.Contact.PhotoName });
        }

        private async Task SaveSuccess()
        {
            ToastUtil.ShowSuccess(AppResources.messageContactAdded);
          
            var model = BindingContext as AuthorizedPickupViewModel;
            // The listener receives the contact model before the page is popped.
            OnAction?.OnActionResult(this, model.ToContactModel());

            await Navigation.PopAsync();
        }

        private async void Relation_Tapped(object sender, EventArgs e)
        {
            var page = new ChildRelationPage((BindingContext as AuthorizedPickupViewModel).RelationViewModel);
            await Navigation.PushAsync(page);
        }
    }
}
