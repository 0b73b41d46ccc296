/*
 * Form for changing the user's four-digit PIN using old, new and confirm entries. OnTextChanged
 * gives immediate feedback as the user types, trimming input to four characters and toasting
 * non-digits or a new/confirm mismatch. OnChangeTapped repeats the checks, compares the old PIN
 * with App.CurrentUser.PinCode, and stores the new PIN locally only after the remote update
 * succeeds.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    public partial class SettingPinChangePage : ContentPage
    {
        /// <summary>
        /// Blocks re-entry into OnChangeTapped; every exit path sets it back to true.
        /// </summary>
        bool isEnabled = true;
        public SettingPinChangePage()
        {
            InitializeComponent();

        }


        /// <summary>
        /// True when the whole text parses as an int; the parsed value is discarded.
        /// </summary>
        private bool IsNumerical(string pin)
        {
            int number = 0;
            return int.TryParse(pin, out number);
        }

        private async void OnTextChanged(object sender, TextChangedEventArgs e)
        {

            Entry pinEntry = (Entry)sender;

            // Pasting "123456" leaves "1234" in the entry.
            if (pinEntry.Text.Length > 4)
            {
                pinEntry.Text = pinEntry.Text.Substring(0, 4);
            }



            if (pinEntry.Text.Length == 4)
            {
                if (!IsNumerical(pinEntry.Text))
                {
                    ToastUtil.ShowError(AppResources.errorDigitOnly);
                    return;
                }

                else

                {
                    // Mismatch is reported only once both new and confirm entries hold text; the
                    // old PIN entry gets only the digit check.
                    if (pinEntry.Equals(txtConfirmPin))
                    {
                        if (!pinEntry.Text.Equals(txtNewPin.Text))
                        {
                            if (!string.IsNullOrEmpty(txtNewPin.Text))
                            {
                                ToastUtil.ShowError(AppResources.errorPinNotMatch);
                            }
                        }
                    }
                    else if (pinEntry.Equals(txtNewPin))
                    {
                        if (!pinEntry.Text.Equals(txtConfirmPin.Text) && !string.IsNullOrEmpty(txtConfirmPin.Text))
                        {
                            ToastUtil.ShowError(AppResources.errorPinNotMatch);
                        }
                    }

                }


            }
        }

        private async void OnChangeTapped(object sender, System.EventArgs e)
        {
            if (!isEnabled) return;


            isEnabled = false;

            // A null entry counts as length 0, so empty or three-character entries fail here;
            // together with the next check only exactly four characters pass.
            if ((txtNewPin.Text?.Length ?? 0) <= 3 || (txtOldPin.Text?.Length ?? 0) <= 3 || (txtConfirmPin.Text?.Length ?? 0) <= 3)


            {
                ToastUtil.ShowError(AppResources.errorDigitRequired);
                isEnabled = true;
                return;
            }


            if (txtNewPin.Text.Length > 4 || txtOldPin.Text.Length > 4 || txtConfirmPin.Text.Length > 4)
            {
                ToastUtil.ShowError(AppResources.errorDigitOnly);
                isEnabled = true;
                return;
            }


            if (!IsNumerical(txtNewPin.Text))
            {
                ToastUtil.ShowError(string.Format(AppResources.errorPinIncorrect, AppResources.controlNewPin));
                isEnabled = true;
                return;
            }

            // The confirm entry needs no digit check of its own because it must equal the new PIN
            // below.
            if (!IsNumerical(txtOldPin.Text))
            {
                ToastUtil.ShowError(string.Format(AppResources.errorPinIncorrect, AppResources.controlOldPin));
                isEnabled = true;
                return;
            }


            if (!txtNewPin.Text.Equals(txtConfirmPin.Text))
            {
                ToastUtil.ShowError(AppResources.errorPinNotMatch);
                isEnabled = true;
                return;
            }


            // The old PIN is checked against the in-memory current user, not the server.
            if (!txtOldPin.Text.Equals(App.CurrentUser.PinCode))
            {
                ToastUtil.ShowError(AppResources.errorOldPinNotMatched);
                isEnabled = true;
                return;
            }


            await App.GlobalLayout.PreventMultiClicking(null, async () => {

                
                string pinCode = txtNewPin.Text;

                UserBLL userBLL = new UserBLL();
                // The local PIN and saved user change only after the remote update reports
                // success; on failure nothing local changes.
                if (await userBLL.RemoteUpdatePinCode(pinCode))
                {
                    App.CurrentUser.PinCode = pinCode;
                    userBLL.SaveOrUpdate(App.CurrentUser.AppUser);
                    ToastUtil.ShowSuccess(AppResources.messagePinChanged);
                }
                else
                {
                    ToastUtil.ShowError(AppResources.errorUpdatePin);
                }


            });

            isEnabled = true;
        }


    }
}
