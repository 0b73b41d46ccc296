/*
 * Edits the app-wide filter through one FilterViewModel, seeded from App.CurrentFilter and shared
 * by the group, gender and age views. The group view reports its choice back through
 * OnActionResult. App.CurrentFilter changes only in OnDone. That method stores the chosen group
 * and the basic filter, or deletes the stored group filter when no group is chosen, then pops the
 * page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : ContentPage, ILockable, IActionResult
    {
        public bool IsLockAllowed
        {
            get
            {
                return true;
            }
        }

        FilterViewModel filterViewModel;
        public FilterPage()
        {
            InitializeComponent();

            filterViewModel = new FilterViewModel(App.CurrentFilter.Basic, App.CurrentFilter.OrgGroup);
            // Lets the group view send the chosen group back to this page's OnActionResult.
            groupView.ActionResult = this;
            groupView.BindingContext = filterViewModel;
            genderView.BindingContext = filterViewModel;
            ageView.BindingContext = filterViewModel;
        }

        public void OnActionResult<T>(object caller, T result)
        {
            // A default result (null for an OrgGroup) clears the group. A non-default result that
            // is not an OrgGroup is ignored.
            if (!EqualityComparer<T>.Default.Equals(result, default(T)))
            {
                if (result is OrgGroup group)
                {
                    filterViewModel.Group = group;
                }
            }
            else
            {
                filterViewModel.Group = null;
            }
        }

        private async void OnDone(object sender, EventArgs e)
        {
            var bll = new FilterBLL();
            OrgGroup group = filterViewModel.Group;
            BasicFilter basicFilter = filterViewModel.Basic;

            if (group != null)
            {
                // The stored group filter ties the chosen group to the current user and site.
                var filterGroup = new GroupFilter { UserId = App.CurrentUser.Id, SiteId = Settings.CurrentSiteId, GroupId = group.Id };
                App.CurrentFilter.Group = filterGroup;
            }
            else
            {
                // With no group chosen, any previously stored group filter is deleted through
                // FilterBLL before the in-memory reference is cleared.
                var currentFilterGroup = App.CurrentFilter.Group;
                if (currentFilterGroup != null)
                {
                    bll.DeleteGroupFilter(currentFilterGroup);
                }
                App.CurrentFilter.Group = null;
            }

            App.CurrentFilter.Basic = basicFilter;
            App.GlobalLayout.LeftButtonImageSource = null;
            await Navigation.PopAsync();
        }
    }
}
