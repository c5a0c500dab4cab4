using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        T g_channel;

        public ServiceWrapper(string pStServidor, string pStPuerto)
        {
            NetTcpBinding aux = new NetTcpBinding(SecurityMode.None);
            // Binding and address, trailing slash included, must match the server endpoint; the
            // channel connects on its first call.
            g_channel = new ChannelFactory<T>(aux, new EndpointAddress("net.tcp://" + pStServidor + ":" + pStPuerto + "/")).CreateChannel();
        }

        public T Channel
        {
            get { return g_channel; }
        }
    }
}
