// Stand-in for the application server behind IKBpGapReWCF, not the server: it hosts
// KBpGapReService so that the library and its example run here.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KBpGapReBD.ServiceReference;

namespace KBpGapReServer
{
    public static class Program
    {
        /// <summary>Opens the service on net.tcp://{address}/{name}.</summary>
        public static ServiceHost Open(string address, string name)
        {
            ServiceHost host = new ServiceHost(typeof(KBpGapReService));
            host.AddServiceEndpoint(typeof(IKBpGapReWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/" + name);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "localhost:8733";
            string name = args.Length > 1 ? args[1] : "KBpGapReWCF";
            Open(address, name);
            Console.WriteLine("Servidor de prueba escuchando en net.tcp://" + address + "/" + name);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
