// The app's start here: the platform's stand-in creates the real App on a data folder and reads console commands.
using System;

namespace Provider.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var data = Environment.GetEnvironmentVariable("PROVIDER_DATA") ?? "provider-data";
            var host = new AppHost(data);
            Console.WriteLine("commands (N: a number, or a word its line shows): tap N | type N TEXT | pick N ROW | sign N | back | answer TEXT | sleep | resume | wait SECONDS | quit");
            while (true)
            {
                Console.Write(host.Screen);
                Console.Write("> ");
                var line = Console.ReadLine();
                if (line == null || line.Trim() == "quit") break;
                var said = host.Run(line);
                if (!string.IsNullOrEmpty(said)) Console.WriteLine(said);
            }
            host.Stop();
        }
    }
}
