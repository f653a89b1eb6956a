// Stand-in application server: hosts AppServerService so that AppServerProxy has a server to
// talk to. It is not the real application server.
using System;
using System.ServiceModel;
using System.Threading;
using ServiceBridge.ServiceReference;

namespace AppServerStub
{
    public static class Program
    {
        /// <summary>
        /// Opens a host for AppServerService at the address that ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Start(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IAppServerService");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            ServiceHost host = Start(port);
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            // Without a console (stdin closed) it runs until the process is ended.
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }
    }
}
