/*
 * Runs the driver pickup roll sheet in the app and checks each step against what the backend API
 * reports for child 102's After School attendance on the site's current date. Leo waits until
 * AttendanceBLL's roll-call list is empty before reading, so the app's actions have been sent. It
 * then picks that attendance out of site 1's list for the day. Sheet opens the roll sheet for a
 * leg and filters it to the child, returning the same app so calls chain.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using Xunit;

namespace Provider.Tests
{
    /// <summary>P6: the driver's pickup roll sheet, against the stand-in.</summary>
    public class DriverTests
    {
        /// <summary>Leo's (child 102, booked every day, driver pickup allowed) After School attendance today on the stand-in.</summary>
        static JsonNode Leo()
        {
            TestApp.Until(() => new AttendanceBLL().GetRollCallList().Count == 0);
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.CurrentUser.AccessToken);
                var day = DateTimeCenter.GetSiteDate(1).ToString("yyyy-MM-dd");
                return ((JsonArray)JsonNode.Parse(client.GetStringAsync(TestApp.Root + "/api/v1/Mobile/Attendances/1/" + day).Result))
                    .First(a => (int)a["ChildId"] == 102 && (string)a["SptName"] == "After School");
            }
        }

        static TestApp Sheet(TestApp app, string leg) => app.Tap("ic_driver_pickup").Answer(leg).Tap("After School Care |").Type("search", "Leo");

        [Fact]
        public void P6_PickupAbsentUndoGetOnGetOffSchoolDetailClassroomsAndHeadCount()
        {
            // On the backend, PickupStatus 3 together with NoPickUpReason is what roll-call action
            // 24 writes, marking the pickup absent.
            var app = Sheet(TestApp.AtHome(), "Pickup").Tap("ic_absent").Type("entry", "Sick").Tap("Confirm");
            TestApp.Until(() => (int?)Leo()["PickupStatus"] == 3);
            Assert.Equal(3, (int)Leo()["PickupStatus"]);
            Assert.Equal("Sick", (string)Leo()["NoPickUpReason"]);
            app.Tap("tab Accounted").Shows("Sick");

            // Undo, then a check on the unaccounted tab, must give PickupStatus 1, the value
            // action 20 writes for a pickup sign-in.
            app.Tap("ic_undo").Tap("tab Unaccounted").Type("search", "Leo B").Tap("ic_check");
            TestApp.Until(() => (int?)Leo()["PickupStatus"] == 1);
            Assert.Equal(1, (int)Leo()["PickupStatus"]);
            // Checking the child on the Drop Off leg must sign the pickup out: status 5 plus a
            // sign-out time, as action 21 writes.
            Sheet(app.Run("back").Run("back"), "Drop Off").Tap("ic_check");
            TestApp.Until(() => (int?)Leo()["PickupStatus"] == 5 && Leo()["PickupSignOutOn"] != null);
            Assert.Equal(5, (int)Leo()["PickupStatus"]);
            Assert.NotNull(Leo()["PickupSignOutOn"]);

            app.Run("back").Tap("(View)");
            app.Expect<SchoolDetailPage>();
            app.Shows("Main gate");
            // With pickup set to group by classroom, the Pickup leg must then offer All
            // Classrooms.
            app.Run("back").Run("back").Tap("ic_setting").Tap("Pickup Options").Answer("By Classroom").Run("back");
            app.Tap("ic_driver_pickup").Answer("Pickup").Shows("All Classrooms");
            app.Run("back").Tap("ic_driver_pickup").Answer("Head Count");
            app.Expect<HeadCountHistoryPage>();
        }
    }
}
