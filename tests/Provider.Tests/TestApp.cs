using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Provider.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Provider.Tests
{
    /// <summary>The app started through the host, driven by the console's commands, found by the text they show.</summary>
    public class TestApp
    {
        public AppHost Host { get; private set; }
        public string Data { get; }

        /// <summary>The backend stand-in the app talks to (PROVIDER_ROOT, set by .ci/run).</summary>
        public static readonly string Root = Environment.GetEnvironmentVariable("PROVIDER_ROOT");

        /// <summary>A first start on a new data folder, against the stand-in's seed; with a folder, a restart.</summary>
        public TestApp(string data = null)
        {
            if (data == null)
            {
                using (var client = new HttpClient()) client.PostAsync(Root + "/stub/reset", null).Result.EnsureSuccessStatusCode();
                // A new device is a new process: the app's in-memory staff filter starts empty.
                App.CurrentFilter.Basic = null;
                App.CurrentFilter.Group = null;
            }
            Data = data ?? Path.Combine(Path.GetTempPath(), "provider-test-" + Guid.NewGuid().ToString("N"));
            Host = new AppHost(Data, 400);
        }

        /// <summary>A seed user logged in on a new device, its site initialised, at home.</summary>
        public static TestApp AtHome(string user = "manager", string password = "manager123", string site = "Hillside")
        {
            var app = new TestApp().LogIn(user, password);
            return app.Tap(site).Answer("OK").Answer("Yes").Expect<MainPage>();
        }

        public TestApp LogIn(string user, string password) => Type("Username", user).Type("Password", password).Tap("(Log In)");

        /// <summary>Stops the app and starts it again on the same data folder.</summary>
        public TestApp Restart()
        {
            Host.Stop();
            return new TestApp(Data);
        }

        public string Screen => Host.Screen;

        public Xamarin.Forms.Page Top => Host.Top;

        /// <summary>Work the app hands to other threads can outlast the host's quiet wait: look again for a while.</summary>
        public static void Until(Func<bool> done)
        {
            for (var i = 0; i < 100 && !done(); i++) System.Threading.Thread.Sleep(200);
        }

        /// <summary>Waits for a page of the type to come on top.</summary>
        public TestApp Expect<T>() where T : Xamarin.Forms.Page
        {
            Until(() => Top is T);
            Assert.IsType<T>(Top);
            return this;
        }

        /// <summary>Waits for the screen to show the text.</summary>
        public TestApp Shows(string text)
        {
            Until(() => Screen.Contains(text));
            Assert.Contains(text, Screen);
            return this;
        }

        /// <summary>Waits for the screen to match the pattern.</summary>
        public TestApp ShowsMatch(string pattern)
        {
            Until(() => Regex.IsMatch(Screen, pattern));
            Assert.Matches(pattern, Screen);
            return this;
        }

        /// <summary>The number of the first control whose line holds the text.</summary>
        public int Find(string text)
        {
            string line = null;
            Until(() => (line = Screen.Split('\n').FirstOrDefault(l => Regex.IsMatch(l, @"\[\d+\]") && l.Contains(text))) != null);
            Assert.True(line != null, "no control shows '" + text + "' on:\n" + Screen);
            return int.Parse(Regex.Match(line, @"\[(\d+)\]").Groups[1].Value);
        }

        public TestApp Run(string command)
        {
            var said = Host.Run(command);
            Assert.True(string.IsNullOrEmpty(said), command + ": " + said + "\n" + Screen);
            return this;
        }

        public TestApp Tap(string text) => Run("tap " + Find(text));

        public TestApp Type(string text, string value) => Run("type " + Find(text) + " " + value);

        public TestApp Answer(string text)
        {
            Until(() => Screen.Contains(">>> "));
            return Run("answer " + text);
        }
    }
}
