/*
 * A tabbed page of program summaries, site notes and sign-out head counts, where all three tabs
 * share one DateToShow and so work from the same site date.
 */
using System;
using Xamarin.Forms;

namespace Provider
{
    public class DailySummaryHolderPage : TabbedPage, ILockable
    {
        /// <summary>
        /// A mutable holder, so a date change made through the shared instance is seen by every tab
        /// that holds it.
        /// </summary>
        public class DateToShow
        {
            public DateTime CurrentDate
            {
                get;
                set;
            }
        }
        private DateToShow date;

        public bool IsLockAllowed => true;

        public DailySummaryHolderPage()
        {
            Title = AppResources.headingDailySummary;
            date = new DateToShow() { CurrentDate = DateTimeCenter.GetSiteDate(Settings.CurrentSiteId) };
            Children.Add(new ProgramSummaryPage(date){ AutomationId = "tabProgram" });
            Children.Add(new SiteNotePage(date){ AutomationId = "tabSiteNote" });
            Children.Add(new HeadCountHistoryPage("Sign Out", date){ AutomationId = "tabHeadCount", Title = AppResources.tabHeadCount });
        }
    }
}
