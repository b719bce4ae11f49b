using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a channel of T to net.tcp://{valueA}/{valueB}, where valueA is the host with its port
    /// and valueB the name of the service.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
