/*
 * Shows a head count's lines in two tabs, each a HeadCountPage over the same line list: the one
 * built with true is titled unaccounted and the one built with false is titled accounted. Showing
 * the page or switching tabs calls Refresh, which rebuilds view models for the visible tab by
 * joining each line to the child list that DataManager returns for the date. While the page is
 * visible it listens for the data-status completion event. When that event fires and the stored id
 * is 0, it downloads the lines by guid, gives them to both tabs and keeps them for later
 * refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;



namespace Provider
{
    public class HeadCountTabPage : TabbedPage, ILockable, IAutoUploadable
    {
        private IList<HeadCountLineModel> headCountLinesList;
        public bool IsHeadCountAllow => false;

        public bool IsLockAllowed => true;
        /// <summary>
        /// An id of 0 is the only case in which AllDataUploaded downloads lines. The download is
        /// keyed by headCountGuid.
        /// </summary>
        private int headCountId;
        private string headCountGuid;
        private DateTime date;
        public HeadCountTabPage(string actionName, DateTime selectedDate, int hcId, string hcGuid, IList<HeadCountLineModel> vmLines)
        {
            Title = AppResources.headingHeadCount;
            date = selectedDate;
            headCountId = hcId;
            headCountGuid = hcGuid;
            headCountLinesList = vmLines;
            // Both tabs get the same vmLines instance. The bool argument is the only thing that
            // differs between the two tabs.
            Children.Add(new HeadCountPage(actionName, selectedDate, vmLines, true)
            {
                AutomationId = "aPageHC",
                Title = AppResources.labelUnAccounted,
            });
            Children.Add(new HeadCountPage(actionName, selectedDate, vmLines, false)
            {
                AutomationId = "aPageLines",
                Title = AppResources.labelAccounted,
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Refresh();
            // This handler is removed in OnDisappearing. Without that removal, each time the page
            // reappeared another copy would be added, and one completion event would run the
            // download several times.
            App.CurrentDataStatus.OnComplete += AllDataUploaded;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            App.CurrentDataStatus.OnComplete -= AllDataUploaded;
        }
        protected override void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            Refresh();
        }
        protected void AllDataUploaded(object sender, EventArgs e)
        {
            // Moves the work onto the UI thread, where the tab pages' VMHeadCountLine properties
            // are assigned.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.GlobalLayout.PreventMultiClicking(null, async () =>
                {
                        // For any non-zero id the event is ignored and the lines already held are
                        // kept.
                        if (headCountId == 0)
                        {
                            HeadCountLineBLL headCountLineBLL = new HeadCountLineBLL();
                            var result = await headCountLineBLL.Download(headCountGuid);
                            if (result.IsSuccess)
                            {
                                var children = await DataManager.Instance.GetChildList(date);
                                var vmHeadCountLine = result.Data.Select(x =>
                                {
                                    // A line whose ChildId is missing from the day's list gets a
                                    // null child rather than an exception.
                                    ChildModel childModel = children.Where(c => c.Id == x.ChildId).FirstOrDefault();
                                    return new HeadCountLineViewModel(x.HeadCountGuid, childModel, x);
                                }).ToList();
                                // Unlike Refresh, this gives every tab the same list and does not
                                // sort it by first name.
                                foreach (HeadCountPage page in Children)
                                {
                                    page.VMHeadCountLine = vmHeadCountLine;
                                }
                                // Replacing the stored list means the next Refresh, on a tab
                                // switch or reappearance, builds from the downloaded lines rather
                                // than from the constructor's.
                                headCountLinesList = result.Data;
                            }
                            else
                            {
                                // On a failed download the stored lines stay unchanged and only a
                                // toast is shown.
                                ToastUtil.ShowError(result.ErrorMessage);
                            }
                        }
                });
            });
        }

        /// <summary>
        /// async void, so callers do not wait for it and cannot catch its errors. Builds lines for
        /// the current tab only, sorted by the child's first name; a line without its child sorts
        /// first.
        /// </summary>
        public async void Refresh()
        {
            // The cast holds because the constructor adds only HeadCountPage children.
            HeadCountPage page = (HeadCountPage)CurrentPage;
            var children = await DataManager.Instance.GetChildList(date);
            page.VMHeadCountLine = headCountLinesList.Select(x =>
            {
                ChildModel childModel = children.Where(c => c.Id == x.ChildId).FirstOrDefault();
                return new HeadCountLineViewModel(x.HeadCountGuid, childModel, x);
            }).OrderBy(x => x.Child?.FirstName).ToList();
        }
    }
}
