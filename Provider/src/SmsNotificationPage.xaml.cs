/*
 * Lists the SMS contacts for a set of children, lets the user drop entries, and sends an SMS of
 * one notification type to those left. Confirming opens SmsConfirmPage with this page as its
 * Action. The message and level that page returns arrive in OnActionResult, which sends them with
 * the current list through ProgramBLL and shows the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsNotificationPage : ContentPage, IActionResult, ILockable
    {
        public bool IsLockAllowed => true;
        SmsNotification.Type smsNotiType;
        public SmsNotificationPage(SmsNotification.Type type, IList<ChildModel> children)
        {
            smsNotiType = type;
            InitializeComponent();
            var contactBLL = new ContactBLL();
            var smsContacts = contactBLL.GetSmsContact(children);
            // Wrapped in an ObservableCollection so removals made by OnChildRemoveCommand update
            // the list view; OnActionResult and OnChildRemoveCommand cast ItemsSource back to this
            // type.
            listView.ItemsSource = new ObservableCollection<SmsContactViewModel>(smsContacts);
        }

        public async void OnConfirmTapped(object sender, EventArgs e)
        {
            var smsConfirmPage = new SmsConfirmPage(smsNotiType);
            smsConfirmPage.Action = this;
            await Navigation.PushAsync(smsConfirmPage);
        }

        public ICommand OnSmsUpdateClicked
        {
            get
            {
                return new Command((obj) =>
                {
                    Device.OpenUri(new Uri("https://www.childcareportal.example/status"));
                });
            }
        }

        public async void OnActionResult<T>(object caller, T result)
        {
            // The global loading flag also acts as a guard, so a result arriving while a send is
            // under way is ignored. The flag is cleared at the end whether or not the result was a
            // SmsConfirmPage.Result.
            if (!App.GlobalLayout.IsLoading)
            {
                App.GlobalLayout.IsLoading = true;
                CommonResult<string> response = null;
                if (result is SmsConfirmPage.Result)
                {
                    // The cast goes through object because a generic T cannot be cast directly to
                    // a struct type.
                    var smsConfirmResult = (SmsConfirmPage.Result)(object)result;
                    var children = (ObservableCollection<SmsContactViewModel>)listView.ItemsSource;
                    var programBLL = new ProgramBLL();
                    // Sends to every contact still in the list at this moment, so entries removed
                    // earlier are left out.
                    response = await programBLL.SendSms(smsConfirmResult.Level, smsNotiType, children.ToList(), smsConfirmResult.MessageTemplate);
                    if (response != null && response.IsSuccess)
                    {
                        await DisplayAlert(AppResources.messageSmsHeader, AppResources.messageSmsHeader, AppResources.alertOk);
                    }
                    else
                    {
                        // A null response also lands here, and then the alert shows no message
                        // text.
                        await DisplayAlert(AppResources.alert, response?.ErrorMessage, AppResources.alertOk);
                    }
                }
                App.GlobalLayout.IsLoading = false;
            }
        }

        public ICommand OnChildRemoveCommand
        {
            get
            {
                return new Command((obj) =>
                {
                    var smsContact = (SmsContactViewModel)obj;
                    var contactListViewItems = (ObservableCollection<SmsContactViewModel>)listView.ItemsSource;
                    contactListViewItems.Remove(smsContact);
                });
            }
        }
    }
}
