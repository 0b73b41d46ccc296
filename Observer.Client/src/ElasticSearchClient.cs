namespace Observer.Client
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using Messages.Entities;
    using Newtonsoft.Json.Linq;
    using System.IO;

    /// <summary>
    /// Buffers every response in memory until OnCompleted, and then writes them all at once.
    /// </summary>
    public class ElasticSearchClient : IObserver<Request>
    {
        private IList<Response> _responses { get; set; }

        public ElasticSearchClient()
        {
            _responses = new List<Response>();
        }

        public void OnCompleted()
        {
            Console.ForegroundColor = ConsoleColor.DarkGreen;
            Console.WriteLine("");
            Console.WriteLine("Thread ID: {0}", Thread.CurrentThread.ManagedThreadId);

            var fileName = ConfigurationManager.AppSettings["Export"];
            using (var writer = new StreamWriter(fileName))
            {
                // Writes one tab-separated line per response, in the order requests arrived:
                // customer, request time, event time.
                _responses.ToList()
                          .ForEach(item => writer.WriteLine(string.Join("\t", item.CustomerId, item.RequestTimeStamp, item.ElasticSearchTimeStamp)));
                writer.Close();
            }
            Console.WriteLine("");
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine("FakeElasticSearchClient-Observer has finsihed exporting.");

            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("");
            Console.ForegroundColor = ConsoleColor.Cyan;
            Console.WriteLine("Batch has been completed");
            Console.WriteLine("");
        }

        public void OnError(Exception error)
        {
        }

        public void OnNext(Request request)
        {
            GetRequest(request);
        }

        private void GetRequest(Request request)
        {
            // Disposed after each lookup, with its response, so sockets do not pile up over a batch.
            using var client = new HttpClient();
            var serviceAddress = ConfigurationManager.AppSettings["ElasticSearchAddress"];
            // The configured address is a format string, and {0} is replaced by the customer id.
            var elasticSearchRequest = string.Format(serviceAddress, request.CustomerId);
            // Blocks on each call, so OnNext returns only after the lookup and parse finish, and
            // responses are added in request order.
            using HttpResponseMessage response = client.GetAsync(elasticSearchRequest).Result;
            var result = response.Content.ReadAsStringAsync().Result;
            dynamic jArray = JArray.Parse(result);

            _responses.Add(new Response { RequestTimeStamp = request.RequestTimeStamp, CustomerId = request.CustomerId, ElasticSearchTimeStamp = GetDateFromResponse(jArray) });
        }

        private string GetDateFromResponse(dynamic dynamicObject)
        {
            // Reads only the first element of the array; a customer with no events gets an empty date.
            // Formats with the round-trip "o" specifier, so the JSON value has to arrive as a
            // date-bearing token that accepts a format string.
            if (dynamicObject.Count == 0)
            {
                return string.Empty;
            }
            return dynamicObject[0]["_eventDate"].ToString("o");
        }
    }
}
