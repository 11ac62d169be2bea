// Stand-in application server: hosts IAppServerService over net.tcp on localhost, so that
// KNmDisprBD can run. Start: mono AppServer.exe PORT USER PASSWORD; it runs until it is killed.
using System;
using System.ServiceModel;
using System.Threading;
using KNmDisprBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            AppServerService.User = args[1];
            AppServerService.Password = args[2];
            string address = "net.tcp://localhost:" + args[0] + "/";
            var host = new ServiceHost(typeof(AppServerService));
            var endpoint = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), address);
            foreach (var operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Add(new ObjectArrayFormatter(operation));
            }
            host.Description.Behaviors.Add(new FaultReply());
            host.Open();
            Console.WriteLine("AppServer listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
