/*
 * A tabbed headcount screen with two HeadCountPage tabs, Unaccounted and Accounted. Each tab has
 * its own view model, and both are built from the same action name, date, ids and line list,
 * differing only in mode. Every time the user switches tabs, the newly shown tab reloads its data.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Provider.Version1
{
    public class HeadCountTabPage : TabbedPage, ILockable, IAutoUploadable
    {
        /// <summary>
        /// Reports that headcount is not allowed from this page while locking is allowed.
        /// </summary>
        public bool IsHeadCountAllow => false;
        public bool IsLockAllowed => true;

        public HeadCountTabPage(string actionName, System.DateTime selectedDate,  int hcId, string hcGuid, System.Collections.Generic.IList<HeadCountLineModel> vmLines)
        {
            Title = AppResources.headingHeadCount;

            var vmUnaccounted = new ShowAllHeadCountLinesViewModel(ShowAllHeadCountLinesViewModel.Mode.Unaccounted, actionName, selectedDate, hcId, hcGuid, vmLines);
            Children.Add(new HeadCountPage(vmUnaccounted)
            {
                Title = AppResources.labelUnAccounted
            });

            var vmAccounted = new ShowAllHeadCountLinesViewModel(ShowAllHeadCountLinesViewModel.Mode.Accounted, actionName, selectedDate, hcId, hcGuid, vmLines);
            Children.Add(new HeadCountPage(vmAccounted)
            {
                Title = AppResources.labelAccounted
            });
        }

        /// <summary>
        /// Each page already starts a load in its constructor, so this reload runs again on every
        /// tab switch.
        /// </summary>
        protected override async void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            await (CurrentPage.BindingContext as ShowAllHeadCountLinesViewModel).LoadData();
        }
    }
}
