/*
 * Lets the user compose an SMS for one notification type, choose whether the site or the current
 * user appears as sender, pick which contact level receives it, and return the result to the page
 * that opened it. The constructor fills in the sender details, selects the site as sender and
 * loads the template for the type. UpdateTextMessageTemplate rebuilds the message from the
 * template with its placeholders filled in, but only while isUserModified is false. Typing in the
 * focused editor sets that flag, and clearing the text resets it and restores the template.
 * OnDoneCommand passes the text and Level to Action as a Result and pops the page.
 */
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsConfirmPage : ContentPage, ILockable
    {
        /// <summary>
        /// Derived from level, so the Level setter raises the change notice for LevelName rather
        /// than Level, letting bound views refresh the displayed name.
        /// </summary>
        public string LevelName
        {
            get
            {
                return SmsNotification.GetContactReceiveLevelName(level);
            }
        }

        SmsNotification.Level level;
        public SmsNotification.Level Level
        {
            get { return level; }
            set
            { level = value; OnPropertyChanged("LevelName"); }
        }
        public bool IsLockAllowed => true;
        public IActionResult Action { get; set; }
        SmsNotification.Type notiType;
        /// <summary>
        /// True once the user has typed in the editor; while it is true, changing the sender leaves
        /// the message text alone.
        /// </summary>
        bool isUserModified;

        public SmsConfirmPage(SmsNotification.Type type)
        {
            InitializeComponent();
            notiType = type;
            Level = SmsNotification.Level.ParentAndGuardianOne;

            var site = App.CurrentSite;
            var user = App.CurrentUser;
            var setting = new SiteBLL().GetSetting(site.Id);
            siteName.Text = site.Name;
            siteNumber.Text = string.Format("Phone : {0}", setting.ContactNumber);
            userName.Text = user.DisplayName;
            userNumber.Text = string.Format("Phone : {0}", user.Mobile);

            // Selects the site as the default sender and fills the template once;
            // SetDefaultTextTemplate then writes the raw template and clears isUserModified, and
            // the final UpdateTextMessageTemplate fills the placeholders again for the site.
            OnSelectSenderCommand.Execute("SITE");
            SetDefaultTextTemplate(type);
            UpdateTextMessageTemplate();
        }

        void SetDefaultTextTemplate(SmsNotification.Type type)
        {
            // The flag is cleared after the text is written, so the raw template counts as
            // unmodified.
            MessageBody.Text = SmsNotification.GetMessageTemplate(type);
            isUserModified = false;
        }

        private void MessageBody_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An emptied editor is treated as a reset: focus is dropped first, then the template
            // is restored and refilled for the current sender. Only changes made while the editor
            // has focus count as user edits.
            if (string.IsNullOrEmpty(MessageBody.Text))
            {
                MessageBody.Unfocus();
                SetDefaultTextTemplate(notiType);
                UpdateTextMessageTemplate();
            }
            else if (MessageBody.IsFocused)
            {
                isUserModified = true;
            }
        }

        object selectedContact;
        private void UpdateTextMessageTemplate()
        {
            if (!isUserModified)
            {
                string senderNumber = "";
                // A missing head office name becomes an empty string, so its placeholder is
                // replaced with nothing.
                string headOfficeName = App.CurrentSetting.HeadOfficeName == null ? "" : App.CurrentSetting.HeadOfficeName;
                string siteName = Settings.CurrentSiteName;

                // The sender number comes from the site's stored setting when the site is chosen,
                // or from the user's Mobile when the user is chosen; any other value leaves it
                // empty.
                if (selectedContact is AccessSite)
                {
                    var siteBLL = new SiteBLL();
                    var siteContactNumberSetting = siteBLL.GetSetting(((AccessSite)selectedContact).Id);
                    senderNumber = siteContactNumberSetting.ContactNumber;
                }
                else if (selectedContact is UserModel)
                {
                    senderNumber = ((UserModel)selectedContact).Mobile;
                }
                // Always starts from the raw template rather than the current text, so switching
                // sender replaces the previous number instead of stacking on it.
                MessageBody.Text = SmsNotification.GetMessageTemplate(notiType)
                    .Replace(Constants.SmsMsgHeadQuaterName, headOfficeName)
                    .Replace(Constants.SmsMsgSenderMobilePlaceHolder, senderNumber)
                    .Replace(Constants.SmsMsgSiteNaem, siteName);
            }
        }

        public ICommand OnSelectSenderCommand
        {
            get
            {
                // Parameters other than "SITE" and "USER" are ignored. Each branch toggles which
                // check image is visible and refreshes the message for the new sender.
                return new Command(async (obj) =>
                {
                    string str = (string)obj;
                    switch (str)
                    {
                        case "SITE":
                            imgSite.IsVisible = true;
                            imgUser.IsVisible = false;
                            selectedContact = App.CurrentSite;
                            UpdateTextMessageTemplate();
                            break;
                        case "USER":
                            imgSite.IsVisible = false;
                            imgUser.IsVisible = true;
                            selectedContact = App.CurrentUser;
                            UpdateTextMessageTemplate();
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// The parameter is compared against the localized level names, so it must match the
        /// resource text exactly; null, empty or unmatched names leave Level unchanged.
        /// </summary>
        public ICommand OnSelectLevel
        {
            get
            {
                return new Command((param) =>
                {
                    string levelName = (string)param;
                    if (string.IsNullOrEmpty(levelName))
                    {
                        return;
                    }
                    if (levelName.Equals(AppResources.SMSReceiveLevel_ParentAndGuardian1))
                    {
                        Level = SmsNotification.Level.ParentAndGuardianOne;
                    }
                    else if (levelName.Equals(AppResources.SMSReceiveLevel_ParentAndGuardian1And2))
                    {
                        Level = SmsNotification.Level.ParentAndGuardianOneAndTwo;
                    }
                    else if (levelName.Equals(AppResources.SMSReceiveLevel_ParentAndGuardianAndEmergency))
                    {
                        Level = SmsNotification.Level.ParentAndGuardianAndEmergency;
                    }
                });
            }
        }

        public ICommand OnDoneCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                    if (string.IsNullOrWhiteSpace(MessageBody.Text))
                    {
                        await DisplayAlert(AppResources.alert, "Message cannot be emptied", AppResources.alertOk);
                        return;
                    }
                    // Sending needs a second confirmation; cancelling leaves the page open with
                    // the text intact.
                    var shouldSend = await DisplayAlert("Important Note",
                       "There is an update of SMS formatting. Please make sure you have read the update before sending on the previous screen.",
                       "Send",
                       "Cancel");
                    if (shouldSend)
                    {
                        // Action is called before the page pops; when Action is null the result
                        // goes nowhere, though the page still closes.
                        Action?.OnActionResult(this, new Result() { MessageTemplate = MessageBody.Text, Level = Level });
                        await Navigation.PopAsync();
                    }
                });
            }
        }

        public ICommand OnCancelCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                    await Navigation.PopAsync();
                });
            }
        }

        /// <summary>
        /// Carries the final message text and receive level back to the caller through
        /// IActionResult.OnActionResult.
        /// </summary>
        public struct Result
        {
            public string MessageTemplate { get; set; }
            public SmsNotification.Level Level { get; set; }
        }

    }
}
