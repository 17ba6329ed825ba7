using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a sessionful channel of contract T to the application server: valueA is its address
    /// (host:port) and valueB the service's name on it.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
