/*
 * Creates one WCF client channel for contract T from a named endpoint configuration, overriding
 * its address.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string endpointName, string address)
        {
            Channel = new ChannelFactory<T>(endpointName, new EndpointAddress(address)).CreateChannel();
        }
    }
}
