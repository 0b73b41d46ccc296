/*
 * Declares a popup page with the same public members as SmsConfirmPage: a Level property, an
 * IActionResult Action, the sender, level, done and cancel commands, and its own Result struct.
 * Its constructor only builds the XAML components, and every handler, template method and command
 * action has an empty body, so none of them change the page, touch the fields or call Action.
 */
using Plugin.Settings;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SmsConfirmPopup : Rg.Plugins.Popup.Pages.PopupPage, ILockable
    {
        public string LevelName
        {
            get
            {
                // Always empty; the Level setter raises no property change.
                return "";
            }
        }

        SmsNotification.Level level;
        public SmsNotification.Level Level
        {
            get { return level; }
            set
            { level = value; }
        }
        public bool IsLockAllowed => true;
        public IActionResult Action { get; set; }
        SmsNotification.Type notiType;
        bool isUserModified;
        object selectedContact;

        /// <summary>
        /// The type argument is not read, so notiType keeps the enum's default value.
        /// </summary>
        public SmsConfirmPopup(SmsNotification.Type type)
        {
            InitializeComponent();
        }

        void SetDefaultTextTemplate(SmsNotification.Type type)
        {
        }

        private void MessageBody_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void UpdateTextMessageTemplate()
        {
        }

        /// <summary>
        /// Each read of a command property builds a new Command, and its action returns at once
        /// without using the parameter.
        /// </summary>
        public ICommand OnSelectSite
        {
            get
            {
                return new Command((obj) =>
                {
                });
            }
        }

        public ICommand OnSelectUser
        {
            get
            {
                return new Command((obj) =>
                {
                });
            }
        }

        public ICommand OnSelectLevel
        {
            get
            {
                // Although marked async, the lambda contains no await and finishes right away.
                return new Command(async (obj) =>
                {
                });
            }
        }

        public ICommand OnDoneCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                });
            }
        }

        public ICommand OnCancelCommand
        {
            get
            {
                return new Command(async (obj) =>
                {
                });
            }
        }

        /// <summary>
        /// A distinct type from SmsConfirmPage.Result, so SmsNotificationPage's type check does not
        /// match it.
        /// </summary>
        public struct Result
        {
            /// <summary>
            /// As a struct, a Result created without setting Level holds the enum's zero value.
            /// </summary>
            public string MessageTemplate { get; set; }
            public SmsNotification.Level Level { get; set; }
        }

    }
}
