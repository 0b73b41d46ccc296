using System;
using System.IO;
using System.Linq;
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

        public TestApp(string data = null)
        {
            Data = data ?? Path.Combine(Path.GetTempPath(), "provider-test-" + Guid.NewGuid().ToString("N"));
            Host = new AppHost(Data);
        }

        /// <summary>Stops the app and starts it again on the same data folder.</summary>
        public TestApp Restart()
        {
            Host.Stop();
            return new TestApp(Data);
        }

        public string Screen => Host.Screen;

        public Xamarin.Forms.Page Top => Host.Top;

        /// <summary>The number of the first control whose line holds the text.</summary>
        public int Find(string text)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => Regex.IsMatch(l, @"\[\d+\]") && l.Contains(text));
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

        public TestApp Answer(string text) => Run("answer " + text);
    }
}
