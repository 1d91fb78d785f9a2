using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds the channel to the application server's KNmIalicWCF service.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <param name="valueA">Host name or IP of the server</param>
        /// <param name="valueB">Port of the server</param>
        public ServiceWrapper(string valueA, string valueB)
        {
            // The contract requires a session, which net.tcp carries; Mono has no Windows
            // transport security, so none is asked for.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmIalicWCF"));
            KnownTypesBehavior.Apply(factory.Endpoint);
            this.Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
