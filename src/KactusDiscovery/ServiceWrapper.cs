namespace KactusDiscovery
{
    using System.ServiceModel;

    //Abre el canal WCF de contrato T hacia net.tcp://{serverAddress}/{serviceName} (serverAddress: servidor:puerto)
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string serverAddress, string serviceName)
        {
            // SecurityMode.Transport must match the service's binding, or calls on the channel
            // fail.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + serverAddress + "/" + serviceName));
            Channel = factory.CreateChannel();
        }
    }
}
