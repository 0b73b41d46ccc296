/*
 * Lists the current site's organisation groups, narrows them client-side as search text changes,
 * and sends the choice to ActionResult before popping itself. Tapping a group sends that group;
 * the ungroup button sends null, meaning no group.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupPage : ContentPage, ILockable
    {

        public bool IsLockAllowed
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The full list is kept so that clearing the search can restore it without reloading.
        /// </summary>
        IList<OrgGroup> groups;

        /// <summary>
        /// The receiver of the choice. The tap handler skips it when null, but the ungroup button
        /// calls it directly, so it must be set first.
        /// </summary>
        public IActionResult ActionResult { get; set; }

        public GroupPage()
        {
            InitializeComponent();
            LoadGroups();
        }

        public void LoadGroups()
        {
            var bll = new FilterBLL();
            groups = bll.GetOrgGroupList(Settings.CurrentSiteId);
            groupList.ItemsSource = groups;
        }

        private async void OnGroupItemTapped(object sender, ItemTappedEventArgs e)
        {
            ListView view = (ListView)sender;
            if (e.Item == null)
            {
                return;
            }

            var group = e.Item as OrgGroup;
            ActionResult?.OnActionResult<OrgGroup>(this, group);
            await Navigation.PopAsync();
            // Clears the selection so the same row can be tapped again later.
            view.SelectedItem = null;
        }

        private async void OnUnGroup_Clicked(object sender, System.EventArgs e)
        {
            ActionResult.OnActionResult<OrgGroup>(this, null);
            await Navigation.PopAsync();
        }

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Provides the ability to do client-side searching
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                groupList.ItemsSource = groups;
            }
            else
            {
                // Allows for the search to look through all words provided
                string[] words = e.NewTextValue.ToLower().Split(' ');
                groupList.ItemsSource = groups.Where(x =>
                    {
                        bool result = true;
                        foreach (var word in words)
                        {
                            result = result && x.Name.ToLower().Contains(word);
                        }
                        return result;
                    }).ToList();
            }
        }
    }
}
