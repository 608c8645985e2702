namespace KactusDiscovery
{
    using System.ServiceModel;

    //Abre el canal WCF de contrato T hacia net.tcp://{valueA}/{valueB} (valueA: servidor:puerto, valueB: nombre del servicio)
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            Channel = factory.CreateChannel();
        }
    }
}
