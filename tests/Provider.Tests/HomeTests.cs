/*
 * Checks the home page. A newly set up staff user on the Hillside site must see only the tiles
 * that user is allowed, without Booking or OSCAR. For the usual test user, every tile must open
 * its page, action sheet or signed-in web page and return to MainPage. The data page must show a
 * download kind's failed state, and downloading again must mark it completed today, both on screen
 * and in the stored status.
 */
using System;
using Xunit;

namespace Provider.Tests
{
    public class HomeTests
    {
        [Fact]
        public void P4_HomeShowsThePermittedTilesAndEachOpensItsPage()
        {
            var app = LoginTests.Pin(new TestApp().LogIn("newstaff", "newstaff123"), "1234").Tap("Hillside").Answer("OK").Answer("Yes");
            app.Shows("Head Count");
            Assert.DoesNotContain("Booking", app.Screen);
            Assert.DoesNotContain("OSCAR", app.Screen);
            app = TestApp.AtHome();
            // Tile icon, then what it opens: a page, an action sheet, or a signed-in web page (loaded with the cookie).
            foreach (var (tile, opens) in new[] {
                ("ic_driver_pickup", "SHEET"), ("ic_sign_in", "Sign In (ProgramPage)"), ("ic_sign_out", "Sign Out (ProgramPage)"),
                ("ic_driver_dropoff", "SHEET"), ("ic_roster", "(ClockInOutPage)"), ("ic_daily_summary", "(ProgramSummaryPage)"),
                ("ic_head_count", "(HeadCountHistoryPage)"), ("ic_add_note", "SHEET"), ("ic_add_booking", "SHEET"),
                ("ic_signature", "(ParentListPage)"), ("ic_child_management", "(ChildManagementPage)"),
                ("ic_staff", "/Staff/RosterStaff?isMobile=true  -> 200"), ("ic_renneza", "SHEET"), ("ic_data", "(DownloadPage)"),
                ("ic_setting", "(SettingPage)"), ("ic_emergency", "(SmsNotificationPage)") })
            {
                app.Tap(tile).Shows(opens);
                // Sheets are dismissed by answering Cancel and pages by going back; either way
                // MainPage must show before the next tile.
                app.Run(opens == "SHEET" ? "answer Cancel" : "back");
                app.Expect<MainPage>();
            }
            // OSCAR Review sits inside the ic_renneza sheet, so it is checked after the loop with
            // its own answer.
            app.Tap("ic_renneza").Answer("OSCAR Review").Shows("/Mobile/OscarReviewDate  -> 200");
        }

        [Fact]
        public void P15_DataPageShowsEachKindsStateAndDownloadsAgain()
        {
            var app = TestApp.AtHome();
            // Sets the ChildProfile download kind for entity 1 to false, which the data page must
            // show as Failed.
            new EntityBLL().Update(1, DataDownload.GetEntityId(DataDownload.DownloadType.ChildProfile), false);
            app.Tap("ic_data");
            app.Shows("Child Profile\n  Failed");
            app.Tap("(Download)");
            app.Shows("Child Profile\n  Completed " + DateTime.Now.ToString("yyyy-MM-dd"));
            // The stored status must be Completed too, not only the text on screen.
            Assert.Equal((int)Constants.DownloadStatus.Completed, DataDownload.Instance.GetStatus(1, DataDownload.DownloadType.ChildProfile).DownloadStatus);
        }
    }
}
