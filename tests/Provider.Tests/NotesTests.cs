/*
 * Adds child and site notes from the home page and checks where they land. A child note over
 * several days creates absences, which are checked in the database and on the daily summary. A
 * site note must appear on the summary only for its days. Dates are typed as yyyy-MM-dd strings
 * that Day builds from site 1's current date.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Provider.Tests
{
    public class NotesTests
    {
        /// <summary>
        /// Day(0) is today at site 1 as DateTimeCenter gives it, and Day(6) is six days later.
        /// </summary>
        static string Day(int days) => DateTimeCenter.GetSiteDate(1).AddDays(days).ToString("yyyy-MM-dd");

        [Fact]
        public void P10_NoteMarksTwoChildrenAbsentOverAWeek()
        {
            var app = TestApp.AtHome();
            // "tap N" taps by element index, and Find's index plus one is the element just after
            // the SUN label.
            app.Tap("ic_add_note").Answer("Child Notes").Tap("(tap) ALL").Run("tap " + (app.Find("(tap) SUN") + 1));
            app.Run("type " + (app.Find("End Date") + 1) + " " + Day(6)).Type("editor", "Sick").Tap("Mark Absent").Tap("Next");
            // Next with no child chosen stops at the no-children error.
            app.Shows(AppResources.errorNoChildren);
            app.Answer("OK").Tap("(tap) No children").Tap("Ava Brown").Tap("Leo Brown").Tap("OK").Tap("Next");
            // Until waits for the grid to fill: the two children over the chosen days give 17
            // marks, and searching for one child leaves 7 of them.
            TestApp.Until(() => Regex.Matches(app.Screen, @"\(X\)").Count == 17);
            Assert.Equal(17, Regex.Matches(app.Screen, @"\(X\)").Count);
            Assert.Equal(7, Regex.Matches(app.Type("search", "leo").Screen, @"\(X\)").Count);
            // The capture group takes the index of the last mark on screen, and tapping it drops
            // one absence, so 17 becomes 16.
            app.Type("search", "").Run("tap " + Regex.Matches(app.Screen, @"\[(\d+)\] \(X\)").Last().Groups[1].Value);
            Assert.Equal(16, Regex.Matches(app.Screen, @"\(X\)").Count);
            app.Tap("Send").Answer("OK");
            app.Expect<ChildNotePage>();
            // The table is read on the UI thread through Host.Ui.Invoke, and First takes child
            // 102's first attendance row.
            var leo = app.Host.Ui.Invoke(() => App.DB.GetDatabase().Table<Attendance>().First(a => a.ChildId == 102));
            Assert.True(leo.IsMarkedAbsent == true && leo.Description == "Sick");
            app.Run("back").Tap("ic_daily_summary").Run("type " + app.Find("date") + " " + Day(1));
            // On the summary for Day(1) the session line must show an absence count of 1 or 2.
            app.ShowsMatch(@"After School \| .* Marked absent [12] ");
        }

        [Fact]
        public void P10_SiteNoteShowsOnTheSummaryForItsDays()
        {
            var app = TestApp.AtHome();
            app.Tap("ic_add_note").Answer("Site Notes").Tap("(tap) ALL").Run("type " + (app.Find("End Date") + 1) + " " + Day(2));
            // The site note runs from today to Day(2), so it shows on Day(2) and is gone on
            // Day(3).
            app.Type("editor", "Parents evening").Tap("Save").Answer("OK").Run("back").Tap("ic_daily_summary").Tap("Site Notes");
            app.Run("type " + app.Find("date") + " " + Day(2)).Shows("Parents evening");
            Assert.DoesNotContain("Parents evening", app.Run("type " + app.Find("date") + " " + Day(3)).Screen);
        }
    }
}
