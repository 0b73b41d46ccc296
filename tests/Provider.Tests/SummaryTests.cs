/*
 * Walks the daily summary after signing one child in and creating a head count. It checks the
 * session counts, the site notes, a read-only head count with word search, the children list with
 * filter and search, and a child's notes behind the PIN keypad.
 */
using Xunit;

namespace Provider.Tests
{
    public class SummaryTests
    {
        [Fact]
        public void P9_DailySummaryCountsSiteNotesChildrenAndNotes()
        {
            var app = TestApp.AtHome();
            app.Tap("ic_sign_in").Tap("After School").Tap("ic_check.png").Run("back").Run("back");
            app.Tap("ic_head_count").Tap("toolbar Add").Tap("(tap) ").Type("entry", "Pool").Tap("Confirm")
                .Tap("(tap) After School |").Tap("toolbar Create").Run("back").Run("back");
            // One child was signed in, so Present is 1, while Expected may be any single digit.
            app.Tap("ic_daily_summary").ShowsMatch(@"After School \| Expected \d \| Present 1 ");
            app.Tap("Site Notes").Shows("Fire drill at 4 pm.");
            // A head count of the day, read-only: every searched word must match.
            app.Tap("tab Head Count").Tap("Pool").Shows("Ava Brown").Type("search", "zzz ava");
            Assert.DoesNotContain("Ava", app.Screen);
            app.Type("search", "ava b").Shows("Ava Brown");
            app.Run("back");

            app.Tap("Summary").Tap("View All").Tap("Filter:").Answer("Medical");
            Assert.DoesNotContain("Leo Brown", app.Screen);
            // Both words must match, so only a child whose entry holds both remains.
            app.Tap("Filter:").Answer("No Filter").Type("search", "leo room");
            Assert.DoesNotContain("Chen", app.Screen);
            Assert.DoesNotContain("Ava", app.Screen);

            // Child notes ask for the PIN, and 1234 opens them.
            app.Tap("Leo Brown").Tap("Child Notes").Tap("(1)").Tap("(2)").Tap("(3)").Tap("(4)");
            app.Shows("Plays football at pick-up.");
            app.Run("back").Tap("OK");
            app.Expect<ChildrenSummaryPage>();
        }
    }
}
