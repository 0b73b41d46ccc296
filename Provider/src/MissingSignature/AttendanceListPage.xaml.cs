/*
 * Shows the parent's attendances that lack a signature. On submit it writes the drawn signature to
 * the signature media store and builds a parent SignatureModel pointing at that file. It then
 * hands the model, with the list, to AttendanceBLL.SignForMissingSignature, tells ActionResult and
 * pops the page. The list comes only from LoadAttendances, which the constructor does not call.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Provider.MissingSignature
{
    /// <summary>
    /// A parent's attendances that still lack a signature; one signature from the parent covers
    /// them all.
    /// </summary>
    public partial class AttendanceListPage : ContentPage, ILockable
    {
        ParentModel parent;
        IList<AttendanceModel> attendances;

        /// <summary>
        /// Told with the parent once the signature is saved.
        /// </summary>
        public IActionResult ActionResult { get; set; }

        public bool IsLockAllowed => true;

        public AttendanceListPage(ParentModel parent)
        {
            InitializeComponent();
            this.parent = parent;
            Title = parent.DisplayName;
        }

        public void LoadAttendances()
        {
            attendances = new AttendanceBLL().GetMissingSignatureAttendance(Settings.CurrentSiteId, parent.Id);
            attendanceListView.ItemsSource = attendances;
        }

        void OnCancel(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        async void OnSubmit(object sender, EventArgs e)
        {
            // There is nothing to sign until LoadAttendances has found at least one attendance, so
            // submit does nothing before then.
            if (attendances == null || attendances.Count == 0)
            {
                return;
            }

            if (signaturePad.IsBlank())
            {
                await DisplayAlert(AppResources.alert, AppResources.alertSignature, AppResources.alertOk);
                return;
            }

            // The loading overlay covers both the file write and the save. The failed-write path
            // turns it off before returning.
            App.GlobalLayout.IsLoading = true;
            var signatureStorage = MediaStorage.GetInstance(MediaStorage.Type.Signature);
            var filename = signaturePad.SaveImage(signatureStorage.Path, MediaStorage.GenerateNewFilename());
            // An empty name means no image was written, and no attendance is changed in that case.
            if (string.IsNullOrEmpty(filename))
            {
                App.GlobalLayout.IsLoading = false;
                ToastUtil.ShowError(AppResources.errorSaveSignature);
                return;
            }

            var signature = new SignatureModel
            {
                ContactId = parent.ContactId,
                ContactName = parent.DisplayName,
                ContactTypeId = (int)ContactTypeEnum.Parent,
                SignatureImage = filename
            };
            // ContactId comes from the parent and the contact type is Parent, so every listed
            // attendance gets the same signer and image.
            await new AttendanceBLL().SignForMissingSignature(attendances, signature);
            App.GlobalLayout.IsLoading = false;

            ToastUtil.ShowSuccess(AppResources.messageSaved);
            ActionResult?.OnActionResult(this, parent);
            await Navigation.PopAsync();
        }
    }
}
