/*
 * Runs the search server and the export client in one process and checks the export file end to
 * end. The test writes a tab-separated events file, finds a free loopback port, and starts
 * SearchServer's Main on a background thread with that port and file. It polls until the server
 * answers. It then writes a config file naming the server address pattern and the export path,
 * sets it as the AppDomain's APP_CONFIG_FILE before the client's Main runs, feeds ids on standard
 * input, runs the client and reads back the export.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Observer.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// O1: ids on standard input, the search stand-in on a free loopback port, and the program's
        /// own Main; the export holds one line per request, in order, with each customer's newest event
        /// (an empty event date for a customer the server has no events for).
        /// </summary>
        [Fact]
        public void ExportsNewestEventOfEachCustomerInRequestOrder()
        {
            var dir = Directory.CreateTempSubdirectory("observer").FullName;
            var data = Path.Combine(dir, "events.tsv");
            File.WriteAllText(data, "B7\t2024-01-05T08:00:00Z\nA3\t2024-03-01T10:00:00Z\nA3\t2024-04-02T11:30:00Z\n");
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // Port 0 lets the system choose an unused port; the probe is stopped straight after so
            // the server can bind that port.
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Background, so this server thread does not keep the test process alive once the test
            // finishes.
            new Thread(() => SearchServer.Program.Main(new[] { port.ToString(), data })) { IsBackground = true }.Start();
            // A3 is in the data file, so a successful answer here means the server has loaded the
            // file, not just opened the port.
            WaitForServer($"http://127.0.0.1:{port}/events/A3");

            var export = Path.Combine(dir, "export.tsv");
            var config = Path.Combine(dir, "Observer.Client.dll.config");
            File.WriteAllText(config, "<configuration><appSettings>" +
                $"<add key=\"ElasticSearchAddress\" value=\"http://127.0.0.1:{port}/events/{{0}}\" />" +
                $"<add key=\"Export\" value=\"{export}\" /></appSettings></configuration>");
            AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", config);
            // The empty line between ids must yield no export line, since only three lines are
            // expected; Z9 has no rows in the data file, and A3 is requested before B7 although
            // the file lists B7 first.
            Console.SetIn(new StringReader("A3\n\nB7\nZ9\n"));

            Observer.Client.Program.Main(new string[0]);

            var lines = File.ReadAllLines(export);
            Assert.Equal(3, lines.Length);
            var first = lines[0].Split('\t');
            var second = lines[1].Split('\t');
            // A3 has two rows in the file and the later one is expected, so the newest event wins
            // rather than the first; dates come back in round-trip form with seven fractional
            // digits.
            Assert.Equal(new[] { "A3", "2024-04-02T11:30:00.0000000Z" }, new[] { first[0], first[2] });
            Assert.Equal(new[] { "B7", "2024-01-05T08:00:00.0000000Z" }, new[] { second[0], second[2] });
            // A customer with no events still gets a line, with an empty third column.
            Assert.Equal(new[] { "Z9", "" }, new[] { lines[2].Split('\t')[0], lines[2].Split('\t')[2] });
            // The middle column is only required to parse as a date.
            Assert.True(DateTime.TryParse(first[1], out _));
        }

        /// <summary>
        /// Tries up to 50 times, 100 ms apart; a refused connection surfaces from .Result as an
        /// AggregateException and is retried, while a non-success status throws from
        /// EnsureSuccessStatusCode uncaught, and if every try fails the method simply returns.
        /// </summary>
        private static void WaitForServer(string url)
        {
            using (var client = new HttpClient())
            {
                for (var tries = 0; tries < 50; tries++)
                {
                    try
                    {
                        client.GetAsync(url).Result.EnsureSuccessStatusCode();
                        return;
                    }
                    catch (AggregateException)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
        }
    }
}
