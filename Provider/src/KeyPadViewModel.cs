/*
 * Collects up to four key presses into a PIN, shows it masked as asterisks in Output, and reports
 * the PIN to OnDetect after every press.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Provider
{
    public class KeyPadViewModel : BaseModel
    {
        string output;

        public string PinCode { get; set; }
        public System.Action<string> OnDetect { get; set; }

        public ICommand KeyPadCommand { get; set; }
        public ICommand ClearCommand { get; set; }

        public KeyPadViewModel()
        {
            output = string.Empty;
            PinCode = string.Empty;

            KeyPadCommand = new Command(obj =>
            {
                // The command parameter must be non-null, because its ToString supplies the key
                // text.
                OnInput(obj.ToString());
            });

            ClearCommand = new Command(ClearInput);
        }

        public string Output
        {
            get { return output; }
            set
            {
                output = value;
                OnPropertyChanged("Output");
            }
        }

        private void OnInput(string value)
        {
            // Presses after the fourth character are ignored, but OnDetect still fires with the
            // unchanged PIN. For example, with PinCode "1234", pressing 5 leaves it "1234" and
            // reports it again.
            if (string.IsNullOrEmpty(PinCode))
            {
                PinCode = value;
            }
            else if (PinCode.Length < 4)
            {
                PinCode += value;
            }

            SetOutput();
            OnDetect?.Invoke(PinCode);
        }

        void SetOutput()
        {
            // One asterisk per character: a PinCode of "123" gives Output "***", and an empty PIN
            // gives an empty Output.
            var asterisk = string.Empty;

            if (!string.IsNullOrEmpty(PinCode))
            {
                for (var i = 0; i < PinCode.Length; i++)
                {
                    asterisk += "*";
                }
            }
            Output = asterisk;
        }

        public void ClearInput()
        {
            // Clearing does not call OnDetect.
            PinCode = string.Empty;
            SetOutput();
        }
    }
}
