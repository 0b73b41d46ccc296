/*
 * Signs children in and out through the app, then checks the results on the server and in blob
 * storage. Api reads JSON rows from the server's mobile API with the signed-in user's token. Leo
 * picks child 102's After School row for today from those rows. Blobs lists the parent signature
 * container, so a test can compare the list before and after a signature. Server writes lag behind
 * the taps, so each check first polls with TestApp.Until and then asserts.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using Microsoft.WindowsAzure.Storage;
using Xunit;

namespace Provider.Tests
{
    /// <summary>P5 (sign in/out on site) and P12 (missing signatures), against the stand-in and Azurite.</summary>
    public class SignInOutTests
    {
        /// <summary>The stand-in's rows at an API path, read with the app's own token.</summary>
        static JsonArray Api(string path)
        {
            using (var client = new HttpClient())
            {
                // The token comes from App.CurrentUser, so a user must be signed in before any
                // call.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.CurrentUser.AccessToken);
                return (JsonArray)JsonNode.Parse(client.GetStringAsync(TestApp.Root + "/api/v1/Mobile/" + path).Result);
            }
        }

        /// <summary>Leo's (child 102, booked every day) After School attendance today on the stand-in.</summary>
        static JsonNode Leo() => Api("Attendances/1/" + DateTime.Now.ToString("yyyy-MM-dd"))
            .First(a => (int)a["ChildId"] == 102 && (string)a["SptName"] == "After School");

        /// <summary>
        /// Returns blob URIs, so Except against an earlier list leaves only the new uploads.
        /// </summary>
        static string[] Blobs() => CloudStorageAccount.Parse(AzureStorage.ConnectionString).CreateCloudBlobClient()
            .GetContainerReference("parent-signature-image").ListBlobsSegmentedAsync(null).Result.Results.Select(b => b.Uri.ToString()).ToArray();

        /// <summary>Home → tile → After School → Leo found by name on the pending tab.</summary>
        static TestApp OpenLeo(TestApp app, string tile)
        {
            // The search box filters the list to that name before the caller taps.
            return app.Tap(tile).Tap("After School |").Type("search", "Leo");
        }

        [Fact]
        public void P5_RollCallTemperatureTickUndoAndAbsentWithReasonReachTheStandIn()
        {
            // Normal temperature and one (+) before Submit give the 36.9 checked on the server
            // afterwards.
            var app = OpenLeo(TestApp.AtHome(), "ic_sign_in").Tap("ic_action_t_normal").Tap("(+)").Tap("Submit")
                .Type("search", "Leo B").Tap("ic_check");
            // The (int?) cast lets a row with no status yet compare as unequal instead of throwing
            // while the poll waits.
            TestApp.Until(() => (int?)Leo()["RollCallStatus"] == 1);
            Assert.Equal(1, (int)Leo()["RollCallStatus"]);
            Assert.Equal(36.9m, (decimal)Leo()["SignInTemperature"]);
            Assert.Equal("manager", (string)Leo()["SignedInBy"]);

            app.Tap("tab Accounted").Type("search", "leo brown").Tap("ic_undo");
            // Undo clears the status to null on the server instead of setting another value.
            TestApp.Until(() => Leo()["RollCallStatus"] == null);
            Assert.Null(Leo()["RollCallStatus"]);

            app.Tap("tab Unaccounted").Type("search", "leo").Tap("ic_absent").Type("entry", "Flu").Tap("Confirm");
            TestApp.Until(() => (int?)Leo()["RollCallStatus"] == 3);
            Assert.Equal(3, (int)Leo()["RollCallStatus"]);
            Assert.Equal("Flu", (string)Leo()["AbsentReason"]);
            app.Tap("tab Accounted").Shows("Flu");
        }

        [Fact]
        public void P5_SignOutByContactSignatureUploadsSignatureThenRollCall()
        {
            // Child 102 is signed in first so it appears on the sign-out list; the two backs
            // return to the home page.
            var app = OpenLeo(TestApp.AtHome(), "ic_sign_in").Tap("ic_check").Run("back").Run("back");
            var before = Blobs();
            OpenLeo(app, "ic_sign_out").Tap("ic_check").Tap("Sarah Brown");
            app.Expect<SignaturePage>();
            // Answering No to the prompt after Submit lets the sign-out finish, and the poll then
            // waits for status 5.
            app.Run("sign " + app.Find("signature pad")).Tap("Submit").Answer("No");

            TestApp.Until(() => (int?)Leo()["RollCallStatus"] == 5);
            Assert.Equal(5, (int)Leo()["RollCallStatus"]);
            Assert.Equal("Sarah Brown", (string)Leo()["SignedBy"]);
            // Exactly one new blob shows that a single signature image was uploaded.
            Assert.Single(Blobs().Except(before));
        }

        [Fact]
        public void P12_ParentSignsForMissingSignatures()
        {
            var app = TestApp.AtHome().Tap("ic_signature").Type("search", "sarah");
            var before = Blobs();
            app.Tap("Sarah Brown");
            app.Run("sign " + app.Find("signature pad")).Tap("Submit");

            app.Expect<MissingSignature.ParentListPage>();
            // Both the screen and the server's missing-signature list must clear before the
            // asserts run.
            TestApp.Until(() => !app.Screen.Contains("Sarah Brown") && Api("MissingSignatures/1").Count == 0);
            Assert.DoesNotContain("Sarah Brown", app.Screen);
            Assert.Empty(Api("MissingSignatures/1"));
            Assert.Single(Blobs().Except(before));
        }
    }
}
