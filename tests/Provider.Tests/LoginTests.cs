/*
 * Drives the app through TestApp from the login screen: credential checks, the PIN set at first
 * login and its cancel, opening a stored user with a PIN, and searching, checking and initialising
 * a site. Each test taps labels or runs script commands. It then checks the screen, the local
 * users through UserBLL and site state through DataDownload. Pin is shared with other test
 * classes, which call it to get past the keypad.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Provider.Tests
{
    public class LoginTests
    {
        /// <summary>Taps the keypad's digits.</summary>
        public static TestApp Pin(TestApp app, string pin)
        {
            // Each character becomes a tap on the button labelled with that digit in parentheses,
            // so "4321" taps (4), (3), (2), (1) in that order; an empty string taps nothing.
            foreach (var digit in pin) app.Tap("(" + digit + ")");
            return app;
        }

        [Fact]
        public void P1_LogInChooseSiteInitialiseAndReachHome()
        {
            var app = TestApp.AtHome();
            Assert.Equal("manager", App.CurrentUser.Username);
            Assert.True(DataDownload.Instance.IsSiteInitialized(1));
        }

        [Fact]
        public void P1_WrongPasswordAndRole9AreRefusedAndKeepNoUser()
        {
            // A known user with a wrong password and the parent account with its right password
            // both end on the same failure message.
            var app = new TestApp().LogIn("manager", "wrong");
            app.Shows(AppResources.errorLoginFailed);
            app.LogIn("parent", "parent123");
            app.Shows(AppResources.errorLoginFailed);
            // Restart must land on LoginPage because neither refused attempt stored a user.
            app.Restart().Expect<LoginPage>();
        }

        [Fact]
        public void P1_FirstLoginSetsThePinAndItsCancelRemovesTheUser()
        {
            var app = new TestApp().LogIn("newstaff", "newstaff123");
            app.Expect<KeyPadPage>();
            // The keypad does not handle back: it stays (the app goes to sleep), so no user is left without a PIN.
            app.Run("back").Expect<KeyPadPage>();
            app.Tap("(Cancel)");
            // Cancel on the first-login keypad leaves the local user table empty.
            Assert.Empty(new UserBLL().Get());
            Pin(app.LogIn("newstaff", "newstaff123"), "4321");
            app.Expect<SiteListPage>();
            // Single throws unless exactly one user is stored, so this also proves the cancelled
            // attempt left no row; the stored PIN is the one just tapped.
            Assert.Equal("4321", new UserBLL().Get().Single().PinCode);
            // The stand-in keeps the PIN: a login on another device asks for none.
            app.Host.Stop();
            // A new unique temp folder, with the Guid in "N" form, gives a TestApp with no local
            // users; the old host was stopped first.
            app = new TestApp(Path.Combine(Path.GetTempPath(), "provider-test-" + Guid.NewGuid().ToString("N"))).LogIn("newstaff", "newstaff123");
            app.Expect<SiteListPage>();
        }

        [Fact]
        public void P2_StoredUsersOpenWithTheirPinAreAddedAndRemoved()
        {
            // With a user stored, a restart opens the user list instead of the login page.
            var app = TestApp.AtHome().Restart();
            app.Expect<UserListPage>();
            // 1111 is not the manager's PIN, so the keypad stays; 1234 then opens MainPage.
            Pin(app.Tap("manager"), "1111");
            app.Expect<KeyPadPage>();
            Pin(app, "1234").Expect<MainPage>();
            // The + on the user list adds a second user through the login page, who then sets PIN
            // 5678.
            app = app.Restart().Tap("+").LogIn("newstaff", "newstaff123");
            Pin(app, "5678").Expect<MainPage>();
            app = app.Restart();
            Assert.Equal(2, new UserBLL().Get().Count);
            // The tap hits the first (Remove) on screen; the asserts show it removed the manager
            // and left the added user.
            app.Tap("(Remove)");
            Assert.Equal("newstaff", new UserBLL().Get().Single().Username);
            Assert.DoesNotContain("manager", app.Screen);
        }

        [Fact]
        public void P3_SitesAreSearchedAndTheClockCheckedBeforeInitialising()
        {
            // Typing a term into the search box narrows the site list, so a site without the term
            // drops out.
            var app = new TestApp().LogIn("manager", "manager123").Type("search", "River");
            Assert.DoesNotContain("Hillside", app.Screen);
            // A device clock twelve hours off the site's: the site is not entered.
            var zone = Environment.GetEnvironmentVariable("TZ");
            // Etc zones invert the sign, so Etc/GMT+12 is UTC-12: the zone chosen is twelve hours
            // on the side opposite the local offset, which keeps the clock far off whatever zone
            // the machine runs in. ClearCachedData makes TimeZoneInfo read TZ again.
            Environment.SetEnvironmentVariable("TZ", TimeZoneInfo.Local.BaseUtcOffset.Hours > 0 ? "Etc/GMT+12" : "Etc/GMT-12");
            TimeZoneInfo.ClearCachedData();
            try
            {
                app.Tap("Riverbank").Answer("OK");
                app.Shows(AppResources.alertTimeInconsistentHeading);
                app.Answer("OK");
            }
            finally
            {
                // The finally restores TZ and the cache even when an assert fails, so later tests
                // see the machine's zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
            Assert.False(DataDownload.Instance.IsSiteInitialized(2));
            // With the clock back in line, the same tap, an OK and a Yes initialise site 2 and
            // load its children.
            app.Tap("Riverbank").Answer("OK").Answer("Yes");
            app.Expect<MainPage>();
            Assert.True(DataDownload.Instance.IsSiteInitialized(2));
            // Names are sorted before comparing, so the test does not depend on the order the
            // table returns rows.
            Assert.Equal(new[] { "Isla", "Noah" }, new ChildBLL().GetAllWithNoFilter().Select(x => x.FirstName).OrderBy(x => x));
            // An initialised site opens straight home.
            Pin(app.Restart().Tap("manager"), "1234").Expect<MainPage>();
        }
    }
}
