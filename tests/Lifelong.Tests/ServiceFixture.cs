using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using DataServiceStandIn;
using Lifelong.BusinessTier.com.eltador.www;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lifelong.Tests
{
    /// <summary>
    /// A data service stand-in of a test class's own, on a free loopback port, with the seed of
    /// data.xml; the proxy is pointed at it.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public static readonly Guid CustomerId = new Guid("5e3d6a1c-0000-4000-8000-000000000001");
        public static readonly Guid UserId = new Guid("5e3d6a1c-0000-4000-8000-000000000002");
        public const string Email = "demo@example.com";
        public const string Password = "demo";

        public readonly Server Server;
        public readonly string Url;

        public ServiceFixture()
        {
            Url = "http://127.0.0.1:" + FreePort() + "/";
            Server = new Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"));
            Server.Start(Url);
            DataService.ServiceUrl = Url + "DataService.asmx";
        }

        /// <summary>
        /// A loopback port that nothing listens on yet.
        /// </summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The first row of a stand-in table that matches, read under the stand-in's lock.
        /// </summary>
        public XElement Row(string table, Func<XElement, bool> match)
        {
            lock (Server.Table(table).Parent)
                return Server.Table(table).Elements("row").FirstOrDefault(match);
        }

        public XElement Row(string table, string column, Guid id)
        {
            return Row(table, r => (string)r.Attribute(column) == id.ToString());
        }

        /// <summary>
        /// Waits up to ten seconds for a fire-and-forget call to reach the stand-in.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 10000)
                Thread.Sleep(20);
            return condition();
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
