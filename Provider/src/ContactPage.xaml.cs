/*
 * Shows a child's authorised pickup contacts and starts sign-off: tapping a contact stores it on
 * the ISignable and pushes a SignaturePage. Users allowed to add pickups get a toolbar item that
 * opens AddAuthorizePickupPage after a PIN check. That page reports back through OnActionResult,
 * which adds the new contact and calls LoadContact again. When the child has unauthorised pickups,
 * LoadContact also adds a PIN-protected button that opens a page listing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPage, IActionResult, ILockable
    {
        private ISignable signable;
        private IList<ContactModel> contactList;

        /// <summary>
        /// The page may lock only while the sign-in lock exception setting is off.
        /// </summary>
        public bool IsLockAllowed => !Settings.IsSignInLockException;

        public async void AddAuthorizedPickupCommand()
        {
            var keypad = new KeyPadPage(SelectedUser.PinCode, false, KeyPadPage.UnLockType.ValidationUserOnly);
            keypad.OnPinValid = async () =>
                {
                    var authorizePickupPage = new AddAuthorizePickupPage(new AuthorizedPickupViewModel(signable.SelectedRollCall.Child.Id, signable.SelectedRollCall.Child.ParentId));
                    // This page is passed as OnAction so the add page can report its result to
                    // OnActionResult.
                    authorizePickupPage.OnAction = this;
                    await Navigation.PushAsync(authorizePickupPage);
                };
            await Navigation.PushModalAsync(keypad);
        }
        
        public ContactPage(ISignable signable)
        {
            this.signable = signable;
            InitializeComponent();
            if (new UserBLL().IsAddPickupAllowed(App.CurrentUser.Id))
            {
                var addAuthPickupItem = new ToolbarItem(AppResources.controlAddPickup, "", AddAuthorizedPickupCommand, ToolbarItemOrder.Default, 0);
                this.ToolbarItems.Add(addAuthPickupItem);                
            }
            lblHeading.Text = String.Format(AppResources.messageSelectAuthPickup, signable.SelectedRollCall.Child.DisplayName);
            LoadContact();
        }

        public void LoadContact()
        {
            var contactBLL = new ContactBLL();
            // The list is fetched again from ContactBLL on each call and becomes the list source.
            contactList = contactBLL.GetAuthorisedPickup(signable.SelectedRollCall.Child, true);
            contactListView.ItemsSource = contactList;
            // With HasUnauthorized null, the method stops here and adds no button.
            if (signable.SelectedRollCall.Child.HasUnauthorized == null)
            {
                return;
            }
            // The test looks for any Button among the layout's children, so any button already in
            // the layout also stops this one from being added.
            if(signable.SelectedRollCall.Child.HasUnauthorized.Value && !layout.Children.OfType<Button>().Any())
            {
                Button button = new Button();
                button.Text = "Show Unauthorized Pickup";
                button.HorizontalOptions = LayoutOptions.Fill;
                button.VerticalOptions = LayoutOptions.EndAndExpand;
                button.FontSize = 16;
                button.FontAttributes = FontAttributes.Bold;
                button.Command = new Command(async param =>
                {
                    var keypad = new KeyPadPage(SelectedUser.PinCode, false, KeyPadPage.UnLockType.ValidationUserOnly);
                    keypad.OnPinValid = async () =>
                        {
                            var unauthorizedPickupPage = new ChildUnAuthPickupPage(signable.SelectedRollCall.Child);
                            unauthorizedPickupPage.LoadData();
                            await Navigation.PushAsync(unauthorizedPickupPage);
                        };
                    await Navigation.PushModalAsync(keypad);
                });
                // Added once: OnActionResult calls this method again.
                layout.Children.Add(button);
            }
        }

        public void OnItemSelected(object sender, EventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        public async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var control = (View)sender;
            // The tapped view stays disabled until the SignaturePage push completes, so a quick
            // second tap cannot push a second page.
            if (!control.IsEnabled)
            {
                return;
            }
            control.IsEnabled = false;
            var contact = (ContactModel)e.Item;
            signable.SelectedContact = contact;
            var page = new SignaturePage(signable);
            await Navigation.PushAsync(page);
            control.IsEnabled = true;
        }

        public void OnActionResult<T>(object caller, T result)
        {
            // Results from any other caller are ignored.
            if (caller is AddAuthorizePickupPage)
            {
                contactList.Add(result as ContactModel);
                LoadContact();
            }
        }

        public UserModel SelectedUser
        {
            get
            {
                return App.CurrentUser;
            }
        }
    }
}
