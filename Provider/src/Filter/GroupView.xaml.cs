/*
 * Opens an OptionPage that lists the current site's organisation groups and passes the user's
 * choice on to ActionResult. The view registers itself as both the item-selected handler and the
 * toolbar handler. OnActionResult therefore gets either a selected OptionViewModel, whose Data it
 * forwards, or a default value, which it forwards as a null OrgGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Filter
{
    public partial class GroupView : ContentView, IActionResult
    {
        public GroupView()
        {
            InitializeComponent();
        }

        public IActionResult ActionResult { set; get; }

        public ICommand OnTapped => new Command(async (obj) =>
        {
            OptionPage page = new OptionPage();
            // This is handed over as a function, so FilterBLL is built and Settings.CurrentSiteId
            // is read only when OptionPage invokes it.
            page.LoadData(() =>
            {
                var filterBLL = new FilterBLL();
                return filterBLL.GetOrgGroupList(Settings.CurrentSiteId).Select(x => new OptionViewModel(x.Name,x)).ToList();
            });
            page.Title = AppResources.headingGroup;
            page.ToolBarItemName = AppResources.controlNoGroup;
            page.ItemSelectedResult = this;
            page.ToolBarResult = this;
            await Application.Current.MainPage.Navigation.PushAsync(page);
        });

        public void OnActionResult<T>(Object caller, T result)
        {
            // A default result, which is null for reference types, is forwarded as a null
            // OrgGroup.
            if (!EqualityComparer<T>.Default.Equals(result, default(T)))
            {
                var viewModel = result as OptionViewModel;
                // Forwards the stored group item rather than the OptionViewModel wrapper.
                ActionResult?.OnActionResult<object>(this, viewModel.Data);
            }
            else
            {
                ActionResult?.OnActionResult<OrgGroup>(this, null);
            }
        }
    }
}
