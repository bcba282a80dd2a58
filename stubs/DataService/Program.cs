// Starts the data service stand-in (see Server.cs) at the address given on the command line or
// in App.config, with the tables of data.xml beside the program.
namespace DataServiceStandIn
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Threading;

    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Prefix"];
            Server server = new Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"));
            server.Start(prefix);
            Console.WriteLine("Data service stand-in listening at " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
