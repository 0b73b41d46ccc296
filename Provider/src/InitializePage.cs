using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Provider
{
    /// <summary>
    /// Downloads a site's data the first time the site is entered, one step after another, shows
    /// each step's state, and then opens the site's home page. A failed step ends the download and
    /// returns to the previous page, so the site stays uninitialised.
    /// </summary>
    public class InitializePage : ContentPage
    {
        private readonly AccessSite site;
        private readonly Label messageLabel = new Label { Text = AppResources.messageInitialization_Preparation };
        private readonly StackLayout stepLayout = new StackLayout { Padding = 20, Spacing = 10 };
        private bool isStarted;

        public InitializePage(AccessSite site)
        {
            this.site = site;
            Title = site.Name;
            NavigationPage.SetHasBackButton(this, false);
            stepLayout.Children.Add(messageLabel);
            Content = new ScrollView { Content = stepLayout };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (isStarted) return;
            isStarted = true;

            if (await Initialize())
            {
                App.Instance.GoToMain(site);
            }
            else
            {
                await DisplayAlert(AppResources.alert, messageLabel.Text, AppResources.alertOk);
                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Steps that share a title (such as the groups and the children's groups) run as one row.
        /// </summary>
        private async Task<bool> Initialize()
        {
            var steps = DataDownload.Steps.GroupBy(DataDownload.GetTitle).ToList();
            var stateLabels = steps.Select(step => AddStepRow(step.Key)).ToList();

            for (var i = 0; i < steps.Count; i++)
            {
                messageLabel.Text = string.Format(AppResources.formatInitialization_Downloading, steps[i].Key);
                stateLabels[i].Text = "Downloading";
                foreach (var type in steps[i])
                {
                    if (!await DataDownload.Instance.PullData(type, site.Id))
                    {
                        stateLabels[i].Text = "Failed";
                        messageLabel.Text = string.Format("{0}: {1}", steps[i].Key, stateLabels[i].Text);
                        return false;
                    }
                }
                stateLabels[i].Text = "Done";
            }
            return true;
        }

        private Label AddStepRow(string title)
        {
            var stateLabel = new Label { Text = "Waiting", HorizontalOptions = LayoutOptions.End };
            stepLayout.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = {
                    new Label { Text = title, HorizontalOptions = LayoutOptions.StartAndExpand },
                    stateLabel
                }
            });
            return stateLabel;
        }
    }
}
