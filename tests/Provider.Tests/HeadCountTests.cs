/*
 * Checks head counts made in the app and counts posted to the backend as if from another device.
 * Before driving the app, the test posts two Sign Out counts for site 1, today and yesterday, each
 * with one line for child 102, who the test signs in, and one for child 104, who is not on the
 * day's list. It then creates a count in the app, accounts and un-accounts its line with a
 * temperature and an absent note, and checks the local rows. Finally it accounts both posted
 * lines, reads them back through the API, and checks that yesterday's count opens read-only.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Provider.Tests
{
    /// <summary>P7: head counts, made on the device and on the stand-in.</summary>
    public class HeadCountTests
    {
        /// <summary>The stand-in's answer to an API call with the app's token: a head count (with Leo's line, and one for
        /// Noah, who is not on this site's list) posted as another device would, or a GET.</summary>
        static JsonNode Api(string path, JsonObject body = null)
        {
            // A fresh client per call with the app's current bearer token; a null body means GET,
            // otherwise the body is POSTed as JSON, and the response status is not checked before
            // the text is parsed.
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.CurrentUser.AccessToken);
                var url = TestApp.Root + "/api/v1/Mobile/" + path;
                return JsonNode.Parse(body == null ? client.GetStringAsync(url).Result
                    : client.PostAsync(url, new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// guid is both the count's Guid and the prefix of its line Guids, so
        /// HeadCountLinesByGuid/today later finds today's lines; every time is 15 hours after day,
        /// in sortable form.
        /// </summary>
        static void StandInCount(DateTime day, string guid) => Api("Headcount", new JsonObject
        {
            ["Guid"] = guid, ["TypeId"] = ActionNameType.GetHeadCountTypeIdBySignOutAction("Sign Out"), ["SiteId"] = 1, ["Name"] = "Hall check",
            ["ProgramName"] = "After School Care", ["HeadCountOn"] = day.AddHours(15).ToString("s"), ["HeadCountBy"] = "Other Staff",
            ["HeadCountLines"] = new JsonArray(new JsonObject { ["Guid"] = guid + "-leo", ["ChildId"] = 102, ["ChildName"] = "Leo Brown", ["IsAccounted"] = false, ["HeadCountOn"] = day.AddHours(15).ToString("s") },
                new JsonObject { ["Guid"] = guid + "-noah", ["ChildId"] = 104, ["ChildName"] = "Noah Patel", ["IsAccounted"] = false, ["HeadCountOn"] = day.AddHours(15).ToString("s") })
        });

        [Fact]
        public void P7_CreateMarkAndListACountThenOpenTheStandInsTodayAndReadOnlyInThePast()
        {
            var app = TestApp.AtHome();
            var today = DateTimeCenter.GetSiteDate(1);
            StandInCount(today, "today");
            StandInCount(today.AddDays(-1), "past");
            // Signs child 102 in first, so that child is on the day's list the counts are checked
            // against.
            app.Tap("ic_sign_in").Tap("After School |").Type("search", "Leo").Tap("ic_check").Run("back").Run("back");

            app.Tap("ic_head_count").Tap("toolbar Add").Tap("(tap) ").Type("entry", "Bus check").Tap("Confirm");
            app.Tap("(tap) Group").Tap("Seniors").Tap("(0)").Answer("6").Tap("(tap) Gender").Answer("Male").Tap("(tap) After School |").Tap("toolbar Create");
            // The typed name must also be stored among the site's OnSiteHeadCountName references.
            Assert.Contains("Bus check", new SiteReferenceBLL().Get(ReferenceTypeEnum.OnSiteHeadCountName).Select(x => x.Reference));
            app.Tap("ic_action_t_normal").Tap("(+)").Tap("Submit").Tap("ic_check").Tap("tab Accounted");
            app.Shows("Leo Brown | 36.9");
            app.Tap("ic_undo").Tap("tab Unaccounted").Type("search", "leo b").Tap("ic_absent").Type("entry", "Sick").Tap("Confirm");
            // Single fails the test unless exactly one local Sign Out count exists for today on
            // site 1, and exactly one line in it.
            var line = new HeadCountLineBLL().GetList(new HeadCountBLL().GetList("Sign Out", today, 1).Single().Guid).Single();
            // Marking absent after undo keeps the temperature: the line must hold the Sick note,
            // 36.9 and status 2.
            Assert.Equal(("Sick", 36.9m, 2), (line.Notes, line.Temperature.Value, line.Status));

            app.Run("back").Tap("ic_filter").Run("back").Shows("Bus check | After School Care");
            // Assert.Single requires the app-made count to appear on exactly one screen line, with
            // program, groups, age range and gender.
            Assert.Single(app.Screen.Split('\n'), l => l.Contains("Bus check | After School Care | After School, Seniors, Age 5 to 20, Male"));
            app.Shows("Accounted 1 | Unaccounted 0 | Total 1");
            app.Tap("Hall check").Tap("ic_check");
            // Accounting a line of the posted count must reach the backend; the test polls the API
            // until the first line reads accounted.
            TestApp.Until(() => (bool)Api("HeadCountLinesByGuid/today")[0]["IsAccounted"]);
            Assert.True((bool)Api("HeadCountLinesByGuid/today")[0]["IsAccounted"]);
            // A line whose child is not on the day's list shows and is accounted too.
            TestApp.Until(() => !app.Screen.Contains("Leo Brown"));
            app.Shows("Noah Patel").Tap("ic_check");
            TestApp.Until(() => (bool)Api("HeadCountLinesByGuid/today")[1]["IsAccounted"]);
            Assert.True((bool)Api("HeadCountLinesByGuid/today")[1]["IsAccounted"]);
            // Yesterday's posted count shows its line with a disabled check and no Add button.
            app.Run("back").Type("date", today.AddDays(-1).ToString("yyyy-MM-dd")).Tap("Hall check");
            app.Shows("Noah Patel").Shows("<ic_check.png>  disabled");
            Assert.DoesNotContain("toolbar Add", app.Screen);
        }
    }
}
