/*
 * Exercises the settings page: switching user and site, PIN changes and their messages, options
 * that must survive a restart, log-out, reset, the children filter and the auto-lock. Toasts
 * captures what the host prints to the console while an action runs. Manager, StandInPin and
 * StandInInstalled sign in to the server at TestApp.Root over HttpClient to confirm it holds what
 * the app sent. Each test reuses one TestApp, so every step depends on the page the step before
 * left open.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Provider.Tests
{
    public class SettingsTests
    {
        /// <summary>The toasts the app shows after the action, until the toast comes (the host prints them; an answer from the stand-in may come late).</summary>
        static string Toasts(Action action, string toast)
        {
            // The old writer is kept so the finally can put it back even when the wait times out.
            var was = Console.Out;
            var shown = new StringWriter();
            Console.SetOut(shown);
            // Console's writer is synchronized on itself: read under the same lock as the app's writes.
            var synced = Console.Out;
            string Shown() { lock (synced) return shown.ToString(); }
            // Until polls until the expected text appears, and the whole capture is returned, so
            // it also holds any toasts printed earlier in the action.
            try { action(); TestApp.Until(() => Shown().Contains(toast)); } finally { Console.SetOut(was); }
            return Shown();
        }

        /// <summary>A client signed in to the stand-in as the manager.</summary>
        static HttpClient Manager()
        {
            var client = new HttpClient();
            // The password grant is posted as the request body; each Result blocks until the token
            // JSON arrives, and its access_token becomes the bearer header.
            var token = client.PostAsync(TestApp.Root + "/Token", new StringContent("grant_type=password&Username=manager&Password=manager123")).Result.Content.ReadAsStringAsync().Result;
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + JObject.Parse(token)["access_token"]);
            return client;
        }

        static string StandInPin()
        {
            // The client is disposed after this one call, and PinCode is read from the StaffInfo
            // JSON.
            using (var client = Manager())
                return (string)JObject.Parse(client.GetStringAsync(TestApp.Root + "/api/v1/User/StaffInfo").Result)["PinCode"];
        }

        /// <summary>Whether the stand-in still holds the manager's push installation (its check answers).</summary>
        static bool StandInInstalled()
        {
            // Only the status of the check call counts, and any failing status reads as not
            // installed.
            using (var client = Manager())
                return client.PostAsync(TestApp.Root + "/notifapi/v1/Notification/CheckWithNotificationHub", new StringContent("{}")).Result.IsSuccessStatusCode;
        }

        [Fact]
        public void P16_PinChangeAndOptionsPersistAcrossRestart_LogOutAndResetClear()
        {
            var app = TestApp.AtHome().Tap("ic_setting").Tap("Switch User");
            app.Expect<UserListPage>();
            // A refused log-in and a cancelled PIN set-up from Switch User put back the user who was signed in.
            app.Tap("+").LogIn("parent", "parent123").Shows(AppResources.errorLoginFailed);
            app.Run("back").Tap("+").LogIn("newstaff", "newstaff123").Expect<KeyPadPage>();
            app.Tap("(Cancel)").Run("back").Run("back").Run("back").Tap("ic_setting").Shows("Mere Walker | manager");
            // Only the manager is stored afterwards, because the cancelled user was not kept.
            Assert.Equal("manager", new UserBLL().Get().Single().Username);
            app.Tap("Switch Site");
            app.Expect<SiteListPage>();
            app.Run("back").Tap("Change PIN");
            // Change types the old PIN, the new PIN and the confirmation into the fields at
            // indexes 4, 5 and 6, taps (Change) and asserts the expected toast is among those
            // printed.
            void Change(string old, string pin, string confirm, string toast) => Assert.Contains(toast,
                Toasts(() => app.Run("type 4 " + old).Run("type 5 " + pin).Run("type 6 " + confirm).Tap("(Change)"), toast));
            // Change before any field is typed in: the digits-required message, not a crash.
            Assert.Contains(AppResources.errorDigitRequired, Toasts(() => app.Tap("(Change)"), AppResources.errorDigitRequired));
            // Each case trips one check in turn: a wrong old PIN, a confirmation that differs, an
            // empty new PIN, and finally a valid change to 5678.
            Change("1111", "5678", "5678", AppResources.errorOldPinNotMatched);
            Change("1234", "5678", "5679", AppResources.errorPinNotMatch);
            Change("1234", "", "5678", AppResources.errorDigitRequired);
            Change("1234", "5678", "5678", AppResources.messagePinChanged);
            // The new PIN must reach the server as well as the local store.
            Assert.Equal("5678", StandInPin());

            // Tapping a switch label flips it; after the restart Sign In shows on and Sign Out
            // off.
            app.Run("back").Tap("Auto Lock").Tap("30 seconds").Tap("Sign Out:").Run("back");
            app.Tap("Sign In:").Tap("Pickup Options").Answer("By Classroom");
            app.Tap("Set up").Answer("OK").Tap("Notification Check").Answer("OK");
            Assert.DoesNotContain("ALERT", app.Screen);
            Assert.True(StandInInstalled());

            // After the restart the manager opens with the new PIN 5678, tapped one digit at a
            // time.
            app = app.Restart().Tap("manager").Tap("(5)").Tap("(6)").Tap("(7)").Tap("(8)").Tap("ic_setting");
            foreach (var shown in new[] { "Auto Lock | 30 seconds", "Sign In: switch on", "Sign Out: switch off", "Pickup Options | By Classroom", "Drop Off Options | By Program" })
                app.Shows(shown);
            app.Tap("Auto Lock").Shows("Sign Out: switch on");

            app.Run("back").Tap("Log Out").Answer("OK");
            app.Expect<LoginPage>();
            Assert.Empty(new UserBLL().Get());
            // The server drops the push installation later than the page changes, so the test
            // polls first.
            TestApp.Until(() => !StandInInstalled());
            Assert.False(StandInInstalled());
            // Reset clears the initialised site and sets CurrentSiteId back to 0.
            app.LogIn("manager", "manager123").Tap("Hillside").Answer("OK").Tap("ic_setting").Tap("Reset").Answer("Yes");
            app.Expect<LoginPage>();
            Assert.False(DataDownload.Instance.IsSiteInitialized(1));
            Assert.Equal(0, Settings.CurrentSiteId);
        }

        [Fact]
        public void P18_FilterNarrowsTheChildrenListsAndClearingRestoresThem()
        {
            var app = TestApp.AtHome();
            // Children opens the sign-in list for After School and returns the screen text, so
            // callers go back twice before they can reach the filter again.
            string Children() => app.Tap("ic_sign_in").Tap("row: After School").Screen;
            app.Tap("ic_filter").Tap("(tap) Gender").Answer("Female").Tap("Done");
            // While any filter is set the icon is the enabled image, and it returns to the plain
            // image once the filter is cleared.
            app.Shows("(ic_filter_enabled.png)");
            var female = Children();
            Assert.Contains("Ava Brown", female);
            Assert.DoesNotContain("Leo Brown", female);
            // Back from the filter page drops the edit.
            app.Run("back").Run("back").Tap("ic_filter").Tap("(tap) Gender").Answer("Male").Run("back");
            female = Children();
            Assert.Contains("Ava Brown", female);
            Assert.DoesNotContain("Leo Brown", female);
            // Setting Gender to None and choosing a group replaces the gender filter with a group
            // filter.
            app.Run("back").Run("back").Tap("ic_filter").Tap("(tap) Gender").Answer("None").Tap("(tap) Group").Tap("Seniors").Tap("Done");
            var seniors = Children();
            Assert.Contains("Leo Brown", seniors);
            Assert.DoesNotContain("Ava Brown", seniors);
            app.Run("back").Run("back").Tap("ic_filter").Tap("(tap) Group").Tap("No Group").Tap("Done");
            app.Shows("(ic_filter.png)");
            var all = Children();
            Assert.Contains("Ava Brown", all);
            Assert.Contains("Leo Brown", all);
            // The age the filter compares counts each 29 February once: born 1 March 2000, 10 on 1 March 2010.
            Assert.Equal((9, 10), (new DateTime(2010, 2, 28, 9, 0, 0).GetAge(new DateTime(2000, 3, 1)), new DateTime(2010, 3, 1, 9, 0, 0).GetAge(new DateTime(2000, 3, 1))));
        }

        [Fact]
        public void P19_AppLocksAfterTimeout_PinUnlocks_SwitchUserLeaves()
        {
            var app = TestApp.AtHome();
            // LockTimeout is set to 5 once the app is at home, and the wait of 7 goes past it, so
            // the keypad appears.
            Settings.LockTimeout = 5;
            app.Tap("ic_sign_in").Run("wait 7");
            app.Expect<KeyPadPage>();
            app.Run("back").Expect<KeyPadPage>();
            app.Tap("(1)").Tap("(2)").Tap("(3)").Tap("(4)");
            app.Expect<ProgramPage>();
            // After another wait past the timeout, Switch User on the lock keypad goes to the user
            // list instead of unlocking.
            app.Run("wait 7").Tap("Switch User");
            app.Expect<UserListPage>();
        }
    }
}
