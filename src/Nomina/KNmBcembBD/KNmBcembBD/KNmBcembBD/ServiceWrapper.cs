using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        T g_channel;

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding aux = new NetTcpBinding(SecurityMode.None);
            g_channel = new ChannelFactory<T>(aux, new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/")).CreateChannel();
        }

        public T Channel
        {
            get { return g_channel; }
        }
    }
}
