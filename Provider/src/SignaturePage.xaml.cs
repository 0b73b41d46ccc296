/*
 * Captures a contact's signature to sign one or more children in or out. It builds a
 * SignInOutViewModel from the calling ISignable context and shows notes and selectable children as
 * grouped lists. Submit runs the extra-charge prompt first, then requires a selected child and a
 * non-blank pad. It saves the signature image, signs the selected children through the model,
 * drops the contact page from the stack and reports the signed children back through
 * context.OnSignatureSuccess.
 */
using Plugin.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider
{
    public partial class SignaturePage : ContentPage, ILockable
    {
        /// <summary>
        /// Group source for the list view; model holds the child selection; context is the caller
        /// that receives the success callback.
        /// </summary>
        ObservableCollection<GroupViewModel<string>> group;
        SignInOutViewModel model;
        ISignable context;

        public SignaturePage(ISignable context)
        {
            InitializeComponent();

            this.context = context;
            Title = context.SelectedContact.DisplayName;
            model = new SignInOutViewModel(context.SelectedRollCall.Child, context.ChildList, context.SelectedContact, context.ProgramTypeId, context.ActionName);

            PrepareListView();
        }

        /// <summary>
        /// Compares the action name with the literal "Sign In" and "Sign Out" strings; any other
        /// action always allows locking.
        /// </summary>
        public bool IsLockAllowed
        {
            get
            {
                if (model.ActionName.Equals("Sign In"))
                    return !Settings.IsSignInLockException;
                else if (model.ActionName.Equals("Sign Out"))
                    return !Settings.IsSignOutLockException;
                return true;
            }
        }

        void OnCancel(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        protected override void OnAppearing()
        {
            // The status bar stays hidden only while this page is on screen and is restored on
            // disappearing.
            App.GlobalLayout.IsStatusVisible = false;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.GlobalLayout.IsStatusVisible = true;
        }

        /// <summary>
        /// Every early exit clears the loading flag before returning.
        /// </summary>
        async void OnSubmit(object sender, EventArgs e)
        {
            App.GlobalLayout.IsLoading = true;

            var childBL = new ChildBLL();
            var parent = childBL.GetParent(model.CurrentChild.ParentId, null, null, true);
            // The prompt runs on every submit, but a declined extra charge only stops submission
            // when the signing contact is the current child's parent; other contacts go on.
            if (!await IsAcceptExtraCharge() && parent != null && parent.ContactId == model.Contact.Id)
            {
                App.GlobalLayout.IsLoading = false;
                return;
            }

            var children = model.SelectableChildren.Where(x => x.Selected).Select(c => c.Model).ToList();
            if (children.Count == 0)
            {
                App.GlobalLayout.IsLoading = false;
                await DisplayAlert(AppResources.alert, AppResources.alertOneChild, AppResources.alertOk);
                return;
            }

            if (signaturePad.IsBlank())
            {
                App.GlobalLayout.IsLoading = false;
                await DisplayAlert(AppResources.alert, AppResources.alertSignature, AppResources.alertOk);
                return;
            }

            var signatureStorage = MediaStorage.GetInstance(MediaStorage.Type.Signature);
            // An empty filename means the image was not saved, which leads to the error toast.
            var filename = signaturePad.SaveImage(signatureStorage.Path, MediaStorage.GenerateNewFilename());
            if (!String.IsNullOrEmpty(filename))
            {
                await DataSubmission.Instance.Check(DataSubmission.Action.INSERT);

                // A non-empty message reports failures, but the flow still continues, and only
                // children marked IsSigned are passed back.
                var message = await model.SignAllSelectedChildren(filename);
                if (!String.IsNullOrEmpty(message))
                {
                    await DisplayAlert("", String.Format(AppResources.alertSaveSignatureFailed, message), AppResources.alertOk);
                }

                IEnumerable<ChildModel> signedChildren = model.SelectableChildren.Where(x => x.Selected && x.IsSigned).Select(x => x.Model);

                ToastUtil.ShowSuccess(AppResources.messageSaved);

                var rootPage = (NavigationPage)Application.Current.MainPage;
                // The callback fires only when the stack holds more than two pages. With [root,
                // list, contact, signature], index 2 is the contact page, which is removed before
                // popping, so the user lands on the list.
                if (rootPage.Navigation.NavigationStack.Count() > 2)
                {
                    var contactPage = rootPage.Navigation.NavigationStack[rootPage.Navigation.NavigationStack.Count() - 2];
                    if (contactPage is ContactPage)
                    {
                        Navigation.RemovePage(contactPage);
                        await Navigation.PopAsync(false);
                    }

                    context.OnSignatureSuccess(signedChildren.ToList());
                }
            }
            else
                ToastUtil.ShowError(AppResources.errorSaveSignature);

            App.GlobalLayout.IsLoading = false;
        }

        /// <summary>
        /// Builds a notes group (review text plus parent notes) and a children group with a
        /// tick-all button; groups left empty are not added.
        /// </summary>
        public void PrepareListView()
        {
            var oscarReview = model.GetOscarReview();
            var parentNote = model.GetParentNote();

            var noteGroup = new GroupViewModel<string>() { LongName = AppResources.groupNote, ShortName = "N" };
            var childrenGroup = new GroupViewModel<string>() { LongName = AppResources.groupChildren, ShortName = "C", HasButton = true };
            childrenGroup.ButtonName = AppResources.labelTickAll;
            childrenGroup.OnTapped = new Command((obj) =>
            {
                foreach (SelectableViewModel<ChildModel> m in model.SelectableChildren)
                {
                    model.SelectChild(m, true);
                }
            });

            if (!String.IsNullOrEmpty(oscarReview))
            {
                noteGroup.Add(oscarReview);
            }

            foreach (var item in parentNote)
            {
                noteGroup.Add(item);
            }

            foreach (var item in model.SelectableChildren)
            {
                childrenGroup.Add(item);
            }

            group = new ObservableCollection<GroupViewModel<string>>();
            if (noteGroup.Count > 0)
                group.Add(noteGroup);
            if (childrenGroup.Count > 0)
                group.Add(childrenGroup);

            dataList.ItemsSource = group;

            // Only selectable child rows change selection; note rows are ignored. Resetting
            // SelectedItem lets the same row be tapped again.
            dataList.ItemTapped += (sender, e) =>
            {
                if (dataList.SelectedItem == null)
                {
                    return;
                }

                if (e.Item is SelectableViewModel<ChildModel> selectableChild)
                {
                    model.SelectChild(selectableChild);
                }
                dataList.SelectedItem = null;
            };
        }

        /// <summary>
        /// Returns true when there is no extra-charge message; otherwise it returns the user's
        /// choice, where OK gives true and Cancel gives false.
        /// </summary>
        private async Task<bool> IsAcceptExtraCharge()
        {
            var bl = new ProgramBLL();
            var extraChargeMessage = bl.GetExtraChargeMessage(model.CurrentChild.AttendanceList, model.ActionName);
            if (String.IsNullOrEmpty(extraChargeMessage))
                return true;
            return await DisplayAlert(AppResources.alert, extraChargeMessage, AppResources.alertOk, AppResources.alertCancel);
        }
    }
}
