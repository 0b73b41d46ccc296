/*
 * Drives the child profile in the app and checks the result through the backend API. It puts an
 * image file in a fresh folder named by PROVIDER_MEDIA_PICK, finds a child by search, gets past
 * two four-digit keypad entries, opens a child document and a contact document after deleting
 * their local copies, and adds an authorised pickup contact whose photo is answered from the
 * Gallery.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace Provider.Tests
{
    public class ChildInfoTests
    {
        [Fact]
        public void P13_ChildInfoOpensDocumentsAndAddsAnAuthorisedPickupWithPhoto()
        {
            // A new GUID-named folder per run; the uploaded photo is later compared with the bytes
            // written here, so the Gallery answer must take this file.
            var pick = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "provider-pick-" + Guid.NewGuid().ToString("N"))).FullName;
            var photo = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 1, 2, 3 };
            File.WriteAllBytes(Path.Combine(pick, "face.png"), photo);
            Environment.SetEnvironmentVariable("PROVIDER_MEDIA_PICK", pick);
            var app = TestApp.AtHome();
            app.Tap("ic_child_management").Type("search", "ava brown");
            // The search must leave out another child who shares the surname.
            Assert.DoesNotContain("Leo Brown", app.Screen);
            app.Tap("Ava Brown");
            foreach (var digit in "1111") app.Tap("(" + digit + ")");
            app.Expect<KeyPadPage>();
            // The first four digits leave the keypad page showing; only after the second four does
            // the profile page open.
            foreach (var digit in "1234") app.Tap("(" + digit + ")");
            app.Expect<ChildProfilePage>();

            // Documents not on the device yet are downloaded, then shown.
            File.Delete(Path.Combine(app.Data, "ChildDoc", "blank.pdf"));
            File.Delete(Path.Combine(app.Data, "ChildContactDoc", "blank.pdf"));
            app.Tap("tab Medical").Tap("Asthma action plan");
            app.Shows("ChildDoc/blank.pdf  -> file of 329 bytes");
            app.Run("back").Tap("tab Unauthorized").Tap("Mark Smith").Tap("Custody order");
            app.Shows("ChildContactDoc/blank.pdf  -> file of 329 bytes");
            // The same document, now on the device, is expected to open straight in the PDF
            // viewer.
            app.Run("back").Tap("Custody order");
            app.Expect<PdfViewerPage>();

            app.Run("back").Run("back").Tap("tab Child Contacts").Tap("toolbar Add Pickup").Type("First Name", "Kim").Type("Last Name", "Lee");
            // Save asks a yes/no question and then a photo source; the new contact must then be
            // listed with name, relationship and mobile.
            app.Tap("Relationship").Tap("(tap) Friend").Tap("toolbar OK").Type("Mobile", "0215550999").Tap("toolbar Save").Answer("Yes").Answer("Gallery");
            app.Find("Kim Lee | Friend | Mobile: 0215550999");
            using (var client = new HttpClient())
            {
                client.DefaultRequestHeaders.Add("Authorization", "Bearer " + App.CurrentUser.AccessToken);
                // Reads site 1's contacts with an early updated-since cutoff, so every contact is
                // returned, using the app's own bearer token.
                var contacts = JsonDocument.Parse(client.GetStringAsync(TestApp.Root + "/api/v1/Mobile/Contacts/1/20000101").Result).RootElement.EnumerateArray();
                var kim = contacts.Single(c => c.GetProperty("FirstName").GetString() == "Kim");
                // The new contact must be linked to child 101, the profile it was added from.
                Assert.Equal(101, kim.GetProperty("Children")[0].GetProperty("ChildId").GetInt32());
                // The photo is fetched back by the PhotoName the API gives and must equal the
                // picked bytes exactly.
                Assert.Equal(photo, client.GetByteArrayAsync(TestApp.Root + "/Media/" + kim.GetProperty("PhotoName").GetString()).Result);
            }
        }
    }
}
