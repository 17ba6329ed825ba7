using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a sessionful channel of contract T to the application server at address
    /// (host:port), to the service named serviceName on it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string address, string serviceName)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + address + "/" + serviceName));
            Channel = factory.CreateChannel();
        }
    }
}
