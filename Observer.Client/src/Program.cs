namespace Observer.Client
{
    using System;
    using Messages.Entities;

    /// <summary>
    /// Reads customer ids from standard input, one per line, asks the search server about each in
    /// turn, and exports the batch when the input ends.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            var client = new ElasticSearchClient();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                var customer = new Customer { CustomerId = line.Trim() };
                client.OnNext(new Request { CustomerId = customer.CustomerId, RequestTimeStamp = DateTime.Now.ToString("o") });
            }
            client.OnCompleted();
        }
    }
}
