// Stand-in for the search server: serves the customer events in a data file over HTTP on 127.0.0.1.
// Usage: SearchServer PORT DATAFILE, where each line of DATAFILE is `customerId<TAB>eventDate` (ISO 8601).
// GET /events/{customerId} answers a JSON array of that customer's events, [{"_eventDate": "..."}], newest first.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace SearchServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = int.Parse(args[0], CultureInfo.InvariantCulture);
            var events = File.ReadAllLines(args[1])
                .Where(line => line.Trim().Length > 0)
                .Select(line => line.Split('\t'))
                .ToLookup(parts => parts[0].Trim(), parts => parts[1].Trim());

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Search stand-in listening on http://127.0.0.1:{port}/events/{{customerId}}");

            while (true)
            {
                var context = listener.GetContext();
                var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                var response = context.Response;
                if (context.Request.HttpMethod == "GET" && segments.Length == 2 && segments[0] == "events")
                {
                    var customerId = Uri.UnescapeDataString(segments[1]);
                    var body = JsonSerializer.Serialize(events[customerId]
                        .OrderByDescending(date => DateTimeOffset.Parse(date, CultureInfo.InvariantCulture))
                        .Select(date => new { _eventDate = date }));
                    var bytes = Encoding.UTF8.GetBytes(body);
                    response.ContentType = "application/json";
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
                response.Close();
            }
        }
    }
}
