/*
 * Lets the user pick a lower and an upper age bound from an action sheet listing 0 through
 * Constants.ToAge, and writes the pick into the bound FilterViewModel. Both commands share GetAge.
 * A pick is kept only if FromAge stays below ToAge, and only then does OnActionCompleted run.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Filter
{
    public partial class AgeView : ContentView
    {
        public ICommand OnActionCompleted { set; get; }

        public ICommand FromCommand => new Command(async (obj) => {
            var filterModel = (FilterViewModel)BindingContext;
            var result = await GetAge();

            // The check is strict, so with ToAge 10 a From pick of 10 or more changes nothing and
            // raises no completion.
            if (result!=null && Convert.ToInt32(result) < filterModel.ToAge)
            {
                filterModel.FromAge = Convert.ToInt32(result);
                OnActionCompleted?.Execute(null);
            }
        });

        public ICommand ToCommand => new Command(async (obj) => {
            var filterModel = (FilterViewModel)BindingContext;
            var result = await GetAge();

            // The mirror rule applies here: with FromAge 5, a To pick of 5 or less is ignored.
            if (result!=null && Convert.ToInt32(result) > filterModel.FromAge)
            {
                filterModel.ToAge = Convert.ToInt32(result);
                OnActionCompleted?.Execute(null);
            }
        });

        public AgeView()
        {
            InitializeComponent();
        }

        private async System.Threading.Tasks.Task<string> GetAge()
        {
            // The array has ToAge + 1 entries so that both 0 and ToAge are offered; for example,
            // ToAge 3 gives "0", "1", "2" and "3".
            string[] age = new string[Constants.ToAge + 1];
            for (int i = 0; i <= Constants.ToAge; i++)
            {
                age[i] = Convert.ToString(i);
            }

            var answer = await Application.Current.MainPage.DisplayActionSheet(AppResources.alertSelectAge,
                AppResources.alertCancel,
            null, age);

            // Cancel becomes null, which both commands treat as no change.
            if (answer!=null && answer.Equals(AppResources.alertCancel))
            {
                return null;
            }

            return answer;
        }
    }
}
