using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Provider.Tests
{
    public class BookingTests
    {
        [Fact]
        public void P11_QuickBookingOfExistingChildrenIntoARegularAndAHolidaySession()
        {
            var app = TestApp.AtHome();
            app.Tap("ic_add_booking").Answer("Express Booking").Answer("Existing Child Booking").Tap("(Book)");
            app.Shows("Please add children to book");
            app.Answer("Cancel").Tap("(Add)").Tap("ASC Late").Tap("Holiday Day").Tap("toolbar OK");
            app.Run("tap " + (app.Find("(Book)") - 1)).Tap("Ava Brown").Tap("Mia Chen").Tap("toolbar OK").Tap("(Book)").Answer("OK");

            // The stand-in's next attendance pull for today gives both children both booked sessions, each
            // booked through the endpoint of its own type.
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.CurrentUser.AccessToken);
                var day = DateTimeCenter.GetDeviceDate().ToString("yyyyMMdd");
                var pulled = JsonDocument.Parse(client.GetStringAsync(TestApp.Root + "/api/v1/Mobile/Attendances/1/" + day).Result).RootElement.EnumerateArray();
                var booked = pulled.Where(a => a.GetProperty("SessionId").GetInt32() >= 46).Select(a => (a.GetProperty("SessionId").GetInt32(), a.GetProperty("ChildId").GetInt32()));
                Assert.Equal(new[] { (46, 101), (46, 103), (47, 101), (47, 103) }, booked.OrderBy(x => x));
            }
            // After a sync the booked session is on the sign-in list.
            app.Run("back").Tap("ic_cloud").Tap("ic_sign_in").Shows("After School Late | Accounted 0 | Unaccounted 2");
        }
    }
}
