/*
 * Shows an action sheet of male, female and "None", puts the pick into labelGender, and passes the
 * matching GenderTypeEnum value to OnGenderChanged, or null for "None".
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Filter
{
    public partial class GenderView : ContentView
    {
        public ICommand OnGenderChanged { set; get; }

        public GenderView()
        {
            InitializeComponent();
        }

        public ICommand OnTapped => new Command(async (obj) =>
        {
            string[] gender = { GenderType.Male, GenderType.Female, "None" };

            var answer = await Application.Current.MainPage.DisplayActionSheet("Choose Gender",
                "Cancel",
              null, gender);

            // A null answer leaves the label and handler untouched; "Cancel" matches none of the
            // branches below and is ignored as well.
            if (answer == null)
            {
                return;
            }


            if (answer.Equals(gender[0]))
            {
                labelGender.Text = gender[0];
                OnGenderChanged?.Execute(GenderTypeEnum.MALE);
            }
            else if (answer.Equals(gender[1]))
            {
                labelGender.Text = gender[1];
                OnGenderChanged?.Execute(GenderTypeEnum.FEMALE);
            }
            else if (answer.Equals(gender[2]))
            {
                labelGender.Text = gender[2];
                // Null is what the handler receives when no gender is chosen.
                OnGenderChanged?.Execute(null);
            }

        });
    }
}
