/*
 * Exposes a WCF service to COM callers: each public method forwards its arguments to the matching
 * operation on the channel held in com and turns WCF errors into COMException. Set_Appserver must
 * run first to build the channel and record host and port, and ProgramLogin should follow so its
 * input is kept in g_data_in. When some calls hit a lost connection or a timeout, InicializaServer
 * rebuilds the channel, replays that saved login, and the request is sent once more. Variant
 * arguments are reshaped into object[] because the service contract declares arrays where COM
 * passes plain objects.
 */
using System;
using System.Runtime.InteropServices;
using KNmMcreaBD.ServiceReference;
using System.ServiceModel;
using Midas;
using KactusDiscovery;


namespace KNmMcreaBD
{
    /// <summary>
    /// The AS_ methods implement Midas.IAppServer by forwarding each call to the same-named service
    /// operation; AutoDual exposes every public member to COM late and early binding.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KNmMcreaBD.KNmMcrea")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("40FD8FD6-59D4-4FCB-91F8-547C7AEEA346")]
    public class KNmMcrea : IKNmMcrea, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy shared by every method; null until Set_Appserver runs, and replaced each
        /// time InicializaServer reconnects.
        /// </summary>
        IKNmMcreaWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, kept so InicializaServer can log in again with the
        /// same data after a reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Out values of a replayed login; only g_Txterror is read, as the text of the COMException
        /// thrown when that login fails.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint last given to Set_Appserver, reused by InicializaServer to rebuild the channel.
        /// </summary>
        string g_host;
        string g_port;
        /// <summary>
        /// Text used instead of the exception message when a call gives up after a timeout or lost
        /// connection; it tells the user the idle time was exceeded and to log in again.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Rebuilds the channel from the saved host and port and logs in again with g_data_in.
        /// ProgramLogin returns 1 instead of throwing on connection or timeout errors, so that
        /// result is checked here and raised as a COMException with the service's error text; on 0
        /// the calling method goes on to resend its own request once.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException is caught before CommunicationException, from which it derives, so a
            // fault raised by the service is rethrown as a COMException instead of causing a
            // reconnect.
            try
            {
                object pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (pDataOUT == null)
                {
                    return DBNull.Value;
                }
                return pDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Lost channel or timeout: reconnect and send the same request once; a failure of
                // this second call is not caught here and reaches the caller unwrapped.
                InicializaServer();
                object pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (pDataOUT == null)
                {
                    return DBNull.Value;
                }
                return pDataOUT;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object pDataOUT = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (pDataOUT == null)
                {
                    return DBNull.Value;
                }
                return pDataOUT;
            }
            catch (Exception e)
            {
                // Other errors keep their type name in front of the message, joined with no
                // separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {            
            // A null command text is sent to the service as an empty string.
            if (CommandText == null)
                CommandText = "";

            // A DBNull parameter list becomes an empty string, so the wrapping below sends a
            // one-element array holding "" to the service.
            if (Params is DBNull)
                Params = "";

            object[] newParams;
            
            // The contract takes object[]: an array passes through unchanged, any other value
            // becomes the single element, e.g. Params = 7 is sent as {7}.
            if ((Params is object[]) && (!(Params is DBNull)))
            {
                newParams = (object[])Params;
            }
            else
            {
                newParams = new object[1];
                newParams[0] = Params;
            }

  
            try
            {
                object pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newParams, ref OwnerData);
                // The caller's Params is set to an empty string after each call, so values the
                // service returns through newParams are not handed back over COM.
                Params = "";
        
                return pDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newParams, ref OwnerData);
                Params = "";
        
                return pDataOUT;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object pDataOUT = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref newParams, ref OwnerData);
                Params = "";
        
                return pDataOUT;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] newParams;
             
            // Any non-DBNull Data is cast straight to object[]; a value of another type throws
            // InvalidCastException here, before the try, so it reaches the caller without
            // COMException wrapping.
            if (!(Data is DBNull))
            {
                newParams = (object[])Data;
            }
            else
            {
                newParams = new object[1];
                newParams[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, newParams);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here; a timeout is reported with the
                // inactivity message instead.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, newParams);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error policy as AS_DataRequest: one reconnect and retry on CommunicationException,
        /// none on timeout.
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
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Like AS_GetProviderNames, retries once after a lost connection and gives up with the
        /// inactivity message on timeout.
        /// </summary>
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
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is passed to the service as given, without reshaping into an array; errors are
        /// handled as in AS_GetParams.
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
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects: connection and timeout errors are both turned straight into
        /// COMException, so this method sends the command at most once.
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
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #region "Funciones Basicas"

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, even if the login then fails, so InicializaServer replays
                // the most recent login input.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input is wrapped as a COMException by
                // the last catch.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int resultado = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
              
                p_data_out = pDataOUT;
                return resultado; 
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                //1 = Error; 0 = OK;
                p_data_out = 0; 
                // Connection and timeout failures are reported through the return value and
                // p_txtError rather than thrown, with p_data_out set to a boxed 0;
                // InicializaServer depends on this to surface the error text.
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                //1 = Error; 0 = OK;
                p_data_out = 0; 
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            // DBNull input is sent as a one-element array holding an empty string; any other value
            // must already be an object[], and this cast sits outside the try.
            if (pDataIN is DBNull)
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
            {
                pData = (object[])pDataIN;
            }
            try
            {
                object[] pDataOUTport; 
                int resultado =com.Generic(pData, out pDataOUTport);
                pDataOUT = pDataOUTport;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic does not reconnect: connection loss and timeout are both reported with
                // the inactivity message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's DateTime. From here on, except in EjecutarSQL, non-fault errors
        /// join type name and message with two spaces and no call is retried.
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
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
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
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // pArrPrograma must be an object[]; the array the service returns is handed back
                // as a plain object for COM.
                object[] pData = (object[]) pArrPrograma;
                object[] pDataOUTport;
                
                com.BuscarPathProgramaArreglo(pData, pStParams, pStTipUsua, pStCodUsua, out pDataOUTport);
                pDataOUT = pDataOUTport;
              }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Passes the input array through and returns the service's int result unchanged; failures
        /// are only wrapped, never retried.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (object[]) pDataIN;
                return com.GenerarRMT(pData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the input array and returns nothing; like GenerarRMT, errors are wrapped without
        /// reconnecting.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                com.AsignaEmpresa(pData);
                
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] pDataOUTport;
                int resultado =com.EjecutarSQL(pData, out pDataOUTport, out pStError);
                pDataOUT = pDataOUTport;
                return resultado;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once on connection loss or timeout, recasting pDataIN
                // because the try block's locals are out of scope; an error from the retry is not
                // caught.
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDataOUTport;
                int resultado = com.EjecutarSQL(pData, out pDataOUTport, out pStError);
                pDataOUT = pDataOUTport;
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pData = (object[])pDataIN;
                object[] pDataOUTport;
                int resultado = com.EjecutarSQL(pData, out pDataOUTport, out pStError);
                pDataOUT = pDataOUTport;
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #endregion


        #region "Metodos undocumented "

        public void Set_Appserver(string host, string port)
        {
            // Host and port are kept for InicializaServer. Call this before any other member:
            // until then com is null and every forwarded call fails.
            g_host = host;
            g_port = port;

            // Each call builds a new channel through ServiceWrapper and replaces the previous one
            // in com.
            com = new ServiceWrapper<IKNmMcreaWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Close throws on a faulted WCF channel, so a faulted one is aborted; otherwise
                // Close ends the session the contract requires.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                    return;
                }
                ((IClientChannel)com).Close();
            }            
        }
        
        #endregion
    }
}
