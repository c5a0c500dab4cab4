/*
 * Exposes a COM-visible object that forwards each call to a remote service through the channel
 * held in com, covering both the IAppServer data-provider operations and the custom interface.
 * Set_Appserver must run first to build that channel and record the server and port, and
 * ProgramLogin records the login input. Each method turns service failures into COMException.
 * Several of them, on a CommunicationException or TimeoutException, call InicializaServer to
 * rebuild the channel and replay the saved login, then repeat the call once. Dispose closes or
 * aborts the channel depending on its state.
 */
using System;
using Midas;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KNmBcembBD.ServiceReference;
using KactusDiscovery;

namespace KNmBcembBD
{
    [Guid("DC613159-3393-4677-8F97-13F19704FFB4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KNmBcembBD.KNmBcemb")]
    public class KNmBcemb : IKNmBcemb, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the remote service, null until Set_Appserver runs. Every forwarding method
        /// dereferences it inside its try, so a call made before Set_Appserver ends as a
        /// COMException.
        /// </summary>
        IAppServerContract com;

        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can replay the same login
        /// after reconnecting; it stays null until ProgramLogin has run.
        /// </summary>
        object g_data_in = null;
        /// <summary>
        /// These two receive the output and error text of the replayed login in InicializaServer;
        /// the error text becomes the COMException message when that login returns 1.
        /// </summary>
        object g_data_out = null;
        string g_Txterror = null;

        /// <summary>
        /// Server and port recorded by Set_Appserver and reused by InicializaServer to build a
        /// fresh channel.
        /// </summary>
        string g_servidor = null;
        string g_puerto = null;
                        
        public KNmBcemb()
        {
        }

        #region IAppServer members

        /// <summary>
        /// Forwards the update delta and maps a null result to DBNull.Value, so the COM caller gets
        /// a variant it can test rather than a null reference. FaultException is caught before
        /// CommunicationException because it derives from it; in the other order, service faults
        /// would trigger a reconnect instead of reporting the service's message.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                {
                    return DBNull.Value;
                }
                 return aux;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel, logs in again and repeats the call once. An exception from
                // this second attempt is raised inside the catch block, so the sibling handlers
                // never see it and it reaches the caller unwrapped.
                InicializaServer();
                 object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                {
                    return DBNull.Value;
                }
                 return aux;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                 object aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (aux == null)
                {
                    return DBNull.Value;
                }
                 return aux;
            }
            catch (Exception e)
            {
                // Any other failure is reported with the exception's full type name placed
                // directly before its message, with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalises the COM inputs before the call: a null CommandText becomes an empty string,
        /// and Params is always sent as an object array. For example, Params = DBNull becomes ""
        /// and is sent as { "" }, Params = 7 is sent as { 7 }, and an existing object[] is passed
        /// through as it is.
        /// </summary>
        public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] aux;
            if (Params is object[])
            {
                aux=(object[])Params;
            }
            else
            {
                aux = new object[1];
                aux[0] = Params;
            }
            try
            {
                // The service may update aux through ref, but only RecsOut and OwnerData reach the
                // caller; Params is reset to an empty string after every successful call.
                object data=com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aux, ref OwnerData);
                Params = "";
                return data;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aux, ref OwnerData);
                Params = "";
                return data;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref aux, ref OwnerData);
                Params = "";
                return data;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]. The cast runs before the try, so any other value
        /// raises an InvalidCastException that is not turned into a COMException. DBNull is sent as
        /// a one-element array holding an empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] aux;
            if (!(Data is DBNull))
            {
                aux = (object[])Data;
            }
            else
            {
                aux = new object[1];
                aux[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, aux);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A dropped connection gets one reconnect and retry, while a timeout is reported
                // as the inactivity message prefixed by the exception type name.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, aux);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Uses the same error mapping as AS_DataRequest: one reconnect and retry on
        /// CommunicationException, and the inactivity message on TimeoutException.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is passed through untouched, and OwnerData comes back by ref from the service.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer methods, this one does not retry after a
        /// CommunicationException; it reports a COMException carrying that exception's own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + g_MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IKNmBcemb Members
        
        /// <summary>
        /// Saves p_data_in before anything else so that a later InicializaServer can replay this
        /// login. p_data_in must be an object[], or the cast fails into the generic catch. The
        /// service's result is returned as it is, and InicializaServer treats 1 as a failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] datain = (object[])p_data_in;
                object[] pDataOUT;
                int aux = com.ProgramLogin(datain, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return aux;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // On a lost connection or a timeout this method does not throw. It returns 0, sets
                // p_data_out to the boxed integer 0 and passes the exception message back as the
                // error text. Because InicializaServer throws only on 1, a replayed login that
                // fails this way lets the retried call go ahead on the new channel.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        
        /// <summary>
        /// A DBNull input is sent as { "" }. Any other value must be an object[], and that cast
        /// happens before the try, so a mismatch is not wrapped. Generic never reconnects: both
        /// connection failures and timeouts surface as the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                dataIn = (object[])pDataIN;
            }
            try
            {
                object[] aux;
                int resultado = com.Generic(dataIn, out aux);
                pDataOUT = aux;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + g_MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + g_MensajeInactividad);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method and the ones that follow, up to AsignaEmpresa, share one error mapping
        /// without retry. Service faults pass their message, connection failures and timeouts
        /// report the inactivity message, and anything else reports its type name and message, each
        /// part separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The program array must be an object[]. The array the service returns is handed back as
        /// pDataOUT only when the call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams,string pStTipUsua,string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] aux = (object[])pArrPrograma;
                object[] aux2;
                com.BuscarPathProgramaArreglo (aux, pStParams,pStTipUsua,pStCodUsua , out aux2);
                pDataOUT = aux2;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);
                
            }
            catch(Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. A non-array pDataIN fails the cast
        /// inside the try and becomes a COMException naming InvalidCastException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                return com.GenerarRMT(dataIn);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Nothing is returned, so success is known only by the absence of a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] arrdata = (object[])pDataIN;
                com.AsignaEmpresa(arrdata);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + g_MensajeInactividad);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        
        /// <summary>
        /// Unlike the methods above, this one reconnects and retries once on both connection
        /// failures and timeouts, casting pDataIN again for the second attempt. pStError carries
        /// the service's error text back when a call completes.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] aux = (object[])pDataIN;
                object[] aux2;
                int resultado = com.EjecutarSQL(aux, out aux2, out pStError);
                pDataOUT = aux2;
                return resultado;                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException )
            {
                InicializaServer();
                object[] aux = (object[])pDataIN;
                object[] aux2;
                int resultado = com.EjecutarSQL(aux, out aux2, out pStError);
                pDataOUT = aux2;
                return resultado;    
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] aux = (object[])pDataIN;
                object[] aux2;
                int resultado = com.EjecutarSQL(aux, out aux2, out pStError);
                pDataOUT = aux2;
                return resultado;    
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Spanish message shown to COM callers when a connection failure or timeout is reported
        /// instead of retried.
        /// </summary>
        string g_MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";        

        /// <summary>
        /// Depends on Set_Appserver and ProgramLogin having run, since it reuses their saved
        /// server, port and login data. It replaces the channel, replays the login, and throws a
        /// COMException with the returned error text when the login result is 1. Any other result
        /// lets the caller's retry continue, including the 0 that ProgramLogin returns on a
        /// connection failure.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Records the server and port for later reconnects and builds a new typed channel from
        /// them, replacing whatever channel com held.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            com = new ServiceWrapper<IAppServerContract>(pStServidor, pStPuerto).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        
        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because calling Close on a faulted WCF channel throws;
        /// otherwise the channel is closed normally. Nothing happens when Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }            
        }
        #endregion
    }
}
