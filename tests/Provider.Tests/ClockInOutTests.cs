using System.Text.RegularExpressions;
using Xunit;

namespace Provider.Tests
{
    public class ClockInOutTests
    {
        /// <summary>Waits for the app's background upload to empty its clocking queue.</summary>
        static void Uploaded()
        {
            TestApp.Until(() => new StaffBLL().GetClockInOutTransaction().Count == 0);
            Assert.Empty(new StaffBLL().GetClockInOutTransaction());
        }

        [Fact]
        public void P8_ClockInAndOutBySignatureUploadsAndViewAllShowsIt()
        {
            var app = TestApp.AtHome().Tap("ic_roster.png");
            app.Tap("Tom Reid");
            app.Shows("Kate Reid");
            app.Run("back").Tap("(Clock In)");
            app.Run("sign " + app.Find("signature pad")).Tap("(+)").Tap("Submit");
            Uploaded();
            app.Tap("(Clock Out)").Run("sign " + app.Find("signature pad")).Tap("Submit");
            app.Shows("(Closed)");
            Uploaded();
            app.Tap("View all");
            var clocked = @"\| [^|]*\d[^|]* - [^|]*\d[^|]* \| 36\.9 / --";
            TestApp.Until(() => app.Screen.Split("Tom Reid") is var parts && parts.Length > 1 && Regex.IsMatch(parts[1], clocked));
            Assert.Matches(clocked, app.Screen.Split("Tom Reid")[1]);

            // Data downloaded afresh (a reset device, the stand-in back at its seed) shows the new roster, not the last one shown.
            app.Host.Stop();
            TestApp.AtHome().Tap("ic_roster.png").ShowsMatch(@"Tom Reid[^\n]*\n\s*\[\d+\] \(Clock In\)");
        }
    }
}
