// Stand-in for the Kactus application server, which can't be had here: a WCF ServiceHost of the
// contract IAppServerContract (the project's own Reference.cs) at net.tcp://localhost:PORT/, run
// under Mono. One instance per session; the provider tables are shared by all sessions.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KNmBcembBD.ServiceReference;

namespace KNmBcembWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KNmBcembWCF : IAppServerContract
    {
        static Dictionary<string, List<object>> g_proveedores = new Dictionary<string, List<object>>();

        string g_usuario = null;
        object g_empresa = null;

        static void Main(string[] args)
        {
            ServiceHost aux = new ServiceHost(typeof(KNmBcembWCF), new Uri("net.tcp://localhost:" + args[0] + "/"));
            ServiceEndpoint endpoint = aux.AddServiceEndpoint(typeof(IAppServerContract), new NetTcpBinding(SecurityMode.None), "");
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new TiposConocidos(operacion));
            }
            aux.Description.Behaviors.Add(new ManejoErrores());
            aux.Open();
            Console.WriteLine("KNmBcembWCF escuchando en net.tcp://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        void Verificar()
        {
            if (g_usuario == null)
            {
                throw new FaultException("Sesion no iniciada");
            }
        }

        List<object> Proveedor(string ProviderName)
        {
            List<object> aux;
            if (!g_proveedores.TryGetValue(ProviderName, out aux))
            {
                aux = new List<object>();
                g_proveedores[ProviderName] = aux;
            }
            return aux;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            pDataOUT = null;
            if (string.IsNullOrEmpty(usuario))
            {
                pStError = "Usuario no valido";
                return 1;
            }
            g_usuario = usuario;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Verificar();
            g_empresa = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = new object[] { g_empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Verificar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Verificar();
            Console.WriteLine("Salida: " + g_usuario + " " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Verificar();
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Verificar();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Verificar();
            string sentencia = pDataIN[0] as string;
            pDataOUT = null;
            if (string.IsNullOrEmpty(sentencia))
            {
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = new object[] { sentencia };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Verificar();
            lock (g_proveedores)
            {
                Proveedor(ProviderName).AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Verificar();
            lock (g_proveedores)
            {
                List<object> aux = Proveedor(ProviderName);
                object[] filas = (Count >= 0 ? aux.Take(Count) : aux).ToArray();
                RecsOut = filas.Length;
                return filas;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Verificar();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Verificar();
            lock (g_proveedores)
            {
                return string.Join(";", g_proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Verificar();
            lock (g_proveedores)
            {
                return Proveedor(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Verificar();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Verificar();
            Params = CommandText;
        }
    }

    // Mono ignores [ServiceKnownType] on operations: object[] is added to every operation's known types.
    class TiposConocidos : DataContractSerializerOperationBehavior
    {
        public TiposConocidos(OperationDescription operacion) : base(operacion)
        {
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    // Mono sends no usable reply for a fault over net.tcp: the fault is built here, with a code and RelatesTo.
    class ManejoErrores : IErrorHandler, IServiceBehavior
    {
        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Sender"), error.Message), null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }

        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters)
        {
        }

        public void Validate(ServiceDescription description, ServiceHostBase host)
        {
        }
    }
}
