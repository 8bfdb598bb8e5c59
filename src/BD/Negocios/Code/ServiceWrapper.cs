using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            Channel = new ChannelFactory<T>(valueA, new EndpointAddress(valueB)).CreateChannel();
        }
    }
}
