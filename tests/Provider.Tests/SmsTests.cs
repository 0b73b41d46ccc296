/*
 * Signs children in to two sessions, opens the emergency SMS for parents, guardians and emergency
 * contacts, and sends it. It then reads what the server's /stub/sms endpoint recorded. The test
 * checks who received a message and that the template's fields were filled in.
 */
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xamarin.Forms;
using Xunit;

namespace Provider.Tests
{
    public class SmsTests
    {
        [Fact]
        public void P17_EmergencySmsToOnSiteChildrenReachesParentsGuardiansAndEmergencyContacts()
        {
            var app = TestApp.AtHome();
            app.Tap("ic_sign_in").Tap("All Sessions").Tap("ic_check.png").Run("back");
            app.Tap("Swimming").Tap("ic_check.png").Run("back").Run("back");
            app.Tap("ic_emergency").Tap("(Confirm)").Tap("(Parents, Guardians and Emergency Contacts)");

            // A blank message is refused.
            app.Host.Ui.Invoke(() => ((Page)app.Top).FindByName<Editor>("MessageBody").Text = "  ");
            // The editor is set directly on the UI thread to whitespace only, which the page
            // refuses as empty.
            app.Tap("(Done)");
            app.Shows("Message cannot be emptied");
            app.Answer("OK");

            // Emptying it brings the site's template back, which is sent.
            app.Run("type " + app.Find("editor:")).Tap("(Done)").Answer("Send").Answer("OK");
            // Recipient names are sorted before comparing, and no body may still hold a "[", so
            // every placeholder in the template was replaced.
            using (var client = new HttpClient())
            {
                var sms = JsonDocument.Parse(client.GetStringAsync(TestApp.Root + "/stub/sms").Result).RootElement.EnumerateArray().ToList();
                Assert.Equal(new[] { "James Brown", "Lily Chen", "Sarah Brown", "Wei Chen" }, sms.Select(m => m.GetProperty("RecipientName").GetString()).OrderBy(x => x));
                Assert.All(sms, m => Assert.DoesNotContain("[", m.GetProperty("MessageBody").GetString()));
                // The body sent to one recipient must name that person, their child, the site and
                // the session.
                Assert.Contains("Hi Lily Chen, your child Mia Chen is at Hillside After School", sms.Select(m => m.GetProperty("MessageBody").GetString()).First(b => b.Contains("Lily")));
            }
        }
    }
}
