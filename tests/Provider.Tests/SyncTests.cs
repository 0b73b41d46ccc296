/*
 * Works the app while blob storage refuses it, then syncs and checks that pending signatures, roll
 * calls, a clock-in and a head count each reach the server once. The connection string comes from
 * PROVIDER_STORAGE, which the test swaps for a wrong key and later restores. Status polls the
 * app's data status, and Get reads the server's API with the app's HTTP client. The blob client
 * then confirms the uploaded signature files by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.WindowsAzure.Storage;
using Newtonsoft.Json;
using Xunit;

namespace Provider.Tests
{
    public class SyncTests
    {
        /// <summary>
        /// Blocks on the request and returns its Data as the type the caller asks for.
        /// </summary>
        static T Get<T>(string path) => new HttpRequestClient().GetRequest<T>(Constants.ApiRoot + path).Result.Data;

        /// <summary>Waits until no upload runs and the status control shows the state.</summary>
        static void Status(int state)
        {
            // Polls every 200 ms, at most 60 times (about 12 s). quiet counts reads in a row with
            // no upload indicator and the expected state, any other read resets it, and 5 in a row
            // end the wait. The assert after the loop checks the state even when the loop runs
            // out.
            for (int i = 0, quiet = 0; i < 60 && quiet < 5; i++, Thread.Sleep(200))
                quiet = App.CurrentDataStatus.IsUploadIndicatorVisibility == 0 && App.CurrentDataStatus.SyncAndDataStatus == state ? quiet + 1 : 0;
            Assert.Equal(state, App.CurrentDataStatus.SyncAndDataStatus);
        }

        [Fact]
        public void P20_PendingSignaturesRollCallsClockingAndHeadCountAreSentOnceBySync()
        {
            // The working connection string is kept for the blob checks and for restoring before
            // the second sync.
            var storage = Environment.GetEnvironmentVariable("PROVIDER_STORAGE");
            var app = TestApp.AtHome();
            // Blob storage refuses the signatures (a wrong key): roll calls and clockings wait for them.
            Environment.SetEnvironmentVariable("PROVIDER_STORAGE", Regex.Replace(storage, "AccountKey=[^;]*", "AccountKey=AAAA"));
            app.Tap("ic_sign_in.png").Tap("After School").Type("search", "Leo").Tap("ic_check.png").Run("back").Run("back");
            app.Tap("ic_head_count.png").Tap("toolbar Add").Tap("(tap)").Type("entry", "Pool").Tap("Confirm")
                .Tap("(tap) All Sessions").Tap("toolbar Create").Tap("ic_check.png").Run("back").Run("back");
            app.Tap("ic_roster.png").Tap("(Clock In)").Run("sign " + app.Find("signature pad")).Tap("Submit").Run("back");
            app.Tap("ic_sign_out.png").Tap("After School").Type("search", "Leo").Tap("ic_check.png").Tap("Sarah Brown");
            app.Run("sign " + app.Find("signature pad")).Tap("Submit").Answer("No").Run("back").Run("back");
            // Waits for status 2 and the uploaded-cloud icon while the signatures are refused.
            Status(2);
            app.Shows("(ic_cloud_uploaded.png)");
            // Single throws unless each media store holds exactly one file, the parent and the
            // staff signature kept on the device; their names are the blob names checked after the
            // sync.
            var files = new[] { MediaStorage.Type.Signature, MediaStorage.Type.StaffSignature }
                .Select(t => Path.GetFileName(MediaStorage.GetInstance(t).GetAllFiles().Single())).ToList();

            // With the key restored, the next sync from the cloud icon can upload everything.
            Environment.SetEnvironmentVariable("PROVIDER_STORAGE", storage);
            app.Tap("ic_cloud");
            Status(0);
            app.Shows("(ic_cloud.png)");
            // The sync's merge kept the device's roll calls that were still to be sent: Leo stays signed out.
            app.Tap("ic_sign_out.png").Shows("After School | Accounted 1 | Unaccounted 0");
            app.Run("back");
            var blobs = CloudStorageAccount.Parse(storage).CreateCloudBlobClient();
            Assert.True(blobs.GetContainerReference("parent-signature-image").GetBlockBlobReference(files[0]).ExistsAsync().Result);
            Assert.True(blobs.GetContainerReference("staff-signature-image").GetBlockBlobReference(files[1]).ExistsAsync().Result);
            var day = DateTimeCenter.GetSiteDate(1);
            // Child 102's row on the server must carry the contact's signature and an end time.
            Assert.Contains(Get<List<AttendanceDTO>>("/Mobile/Attendances/1/" + day.ToString("yyyy-MM-dd")), a => a.ChildId == 102 && a.SignedBy == "Sarah Brown" && a.ActualEnd != null);
            Assert.Contains(Get<List<StaffRosterDTO>>("/Mobile/StaffRosters/1/" + day.ToString("yyyy-MM-dd")), r => r.StaffId == 1001 && r.ClockIn != null);
            // Head count paths put the date as dd-MM-yyyy before the site, unlike the attendance
            // paths.
            var count = Get<List<HeadCountDTO>>("/Mobile/HeadCounts/" + day.ToString("dd-MM-yyyy") + "/1").Single(h => h.Name == "Pool");
            Assert.Single(Get<List<HeadCountLineDTO>>("/Mobile/HeadCountLinesByGuid/" + count.Guid), l => l.IsAccounted);

            // A line changed after its head count went up is sent on its own, once.
            var line = new HeadCountLine { Guid = Guid.NewGuid().ToString(), HeadCountGuid = count.Guid, ChildId = 101, HeadCountOn = day, IsDirty = true, IsActive = true };
            // The dirty line is inserted straight through the BLL, with no UI, so that the next
            // sync sends it alone.
            new HeadCountLineBLL().UpdateTableInDB(line, DataSubmission.Action.INSERT).Wait();
            app.Tap("ic_cloud");
            Status(0);
            // Two lines, not three: the line sent earlier is not sent again.
            Assert.Equal(2, Get<List<HeadCountLineDTO>>("/Mobile/HeadCountLinesByGuid/" + count.Guid).Count);

            // Refresh All Attendances pulls the children's contact links too: a pickup added on another device shows.
            new HttpRequestClient().PostJsonRequest<object>(Constants.PathNewAuthorizedPickup,
                JsonConvert.SerializeObject(new AuthorizedPickupDTO { ChildId = 102, ParentId = 201, FirstName = "Rua", LastName = "Kahu", CanPickup = true, Relation = "Aunt" })).Wait();
            app.Tap("(...)").Answer("Refresh All Attendances");
            Status(0);
            // The child profile asks for the PIN, entered with the shared helper from LoginTests.
            LoginTests.Pin(app.Tap("ic_child_management").Tap("Leo Brown"), "1234").Expect<ChildProfilePage>();
            app.Tap("tab Child Contacts").Shows("Rua Kahu");
        }
    }
}
