using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a sessionful WCF channel of contract T to net.tcp://{host}:{port}/{T's name}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        private readonly T channel;

        public ServiceWrapper(string host, string port)
        {
            var address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address);
            channel = factory.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
