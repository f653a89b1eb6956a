using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a sessionful WCF channel of contract T to net.tcp://{valueA}:{valueB}/{T's name}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly T channel;

        /// <summary>
        /// valueA is the server's host name and valueB its port.
        /// </summary>
        public ServiceWrapper(string valueA, string valueB)
        {
            var address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
