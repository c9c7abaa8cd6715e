using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // servidor: host:puerto; servicio: nombre del servicio
        public ServiceWrapper(string servidor, string servicio)
        {
            // There is no transport security, so the server's endpoint must use SecurityMode.None
            // as well.
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + servidor + "/" + servicio));
            // This is applied before CreateChannel, which opens the factory and builds the
            // serializers.
            KnownTypesSerializerBehavior.Aplicar(factory.Endpoint);
            Channel = factory.CreateChannel();
        }
    }
}
