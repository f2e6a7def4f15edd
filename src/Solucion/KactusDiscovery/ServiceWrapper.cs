using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Canal WCF (net.tcp) hacia un servicio del servidor de aplicaciones.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <param name="servidor">Servidor de aplicaciones, host:puerto</param>
        public ServiceWrapper(string servidor, string servicio)
        {
            // Security must be None to match the server's NetTcpBinding; if the two settings
            // differ, the channel cannot connect.
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + servidor + "/" + servicio);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
