/*
 * Exposes a session-based WCF service to COM clients. Each public method converts COM-style
 * arguments such as DBNull, single values and arrays, forwards them to the matching operation on
 * one shared channel, and turns failures into COMException. Set_Appserver builds that channel and
 * remembers the host and port, and ProgramLogin remembers its input. Together these let
 * InicializaServer rebuild the channel and log in again after a channel error, so Set_Appserver
 * must come first and ProgramLogin before any reconnect. FaultException messages pass through
 * unchanged, while other errors are prefixed with the exception type name. Timeouts get the fixed
 * Spanish message instead.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ServiceBridge.ServiceReference;
using KactusDiscovery;

namespace ServiceBridge
{
    /// <summary>
    /// COM clients create this class by its ProgId through the parameterless constructor. AutoDual
    /// builds a dual class interface from all public members, so the AS_ methods, which
    /// IAppServerProxy does not declare, can also be reached late-bound.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KBiMaetfBD.KBiMaetf")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("132375BD-88B4-4E1D-B0DD-9A4EDD0EA26E")]
    public class AppServerProxy : IAppServerProxy, IAppServer, IDisposable
    {
        /// <summary>
        /// Sent to the COM caller after the exception type name, in place of the exception's own
        /// text, on every timeout and on channel errors in the methods that do not reconnect.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Stays null until Set_Appserver runs, so every forwarding method needs Set_Appserver
        /// first. Each Set_Appserver call replaces it, including the calls made by
        /// InicializaServer.
        /// </summary>
        private IAppServerService com;
        /// <summary>
        /// Holds the raw COM value of the last ProgramLogin call. ProgramLogin stores it before its
        /// cast, so even input that fails the cast is kept and later replayed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Written only by the replayed login in InicializaServer. g_data_out is tested for the
        /// boxed int failure marker, and g_Txterror becomes the COMException text.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Kept only so InicializaServer can pass the same host and port to Set_Appserver again.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// COM activation needs a public parameterless constructor. The object therefore starts
        /// with no channel and no stored login.
        /// </summary>
        public AppServerProxy()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the last Set_Appserver values and replays the last
        /// ProgramLogin input. It therefore needs both to have been called before. A login result
        /// of 1 counts as failure here, and so does the 0 with p_data_out = 0 that ProgramLogin
        /// returns when its own channel call fails.
        /// </summary>
        private void InicializaServer()
        {
            // Replaces com with a new channel, so the retry the caller makes next no longer uses
            // the channel that just failed.
            Set_Appserver(g_host, g_port);

            // A successful login sets g_data_out to an object[]. When ProgramLogin's own call
            // fails it returns 0 and a boxed 0, so the is-int test catches that case, which the
            // result check alone would treat as success.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                throw new COMException(g_Txterror);
            }
        }
        
        /// <summary>
        /// valueA is the server's host and valueB its port. The two values are kept so
        /// InicializaServer can rebuild an identical channel after a failure.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            com = new ServiceWrapper<IAppServerService>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        //Cierre de puerto
        public void Dispose()
        {
            // Nothing to close if Set_Appserver was never called.
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead. Both casts assume the channel object also implements IClientChannel.
                if ((com as IClientChannel).State == CommunicationState.Faulted)
                    (com as IClientChannel).Abort();
                else
                    (com as IClientChannel).Close();
            }
        }


        /// <summary>
        /// Retries once after reconnecting on channel errors. If the retry also fails, its exception
        /// leaves the catch block as is, not wrapped in a COMException. A timeout reconnects but
        /// returns the re-login message without sending the delta again, since the server may
        /// already have applied it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException and must be caught first.
            // TimeoutException is not a CommunicationException, so it needs its own handler.
            try
            {
                var pResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM receives as a Null variant
                // rather than an empty one.
                return pResult == null ? DBNull.Value : pResult;
            }
            catch (FaultException ex)
            {
                // A service fault's message is passed through without the type-name prefix that
                // the other handlers add.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnect and login failures inside InicializaServer escape as COMException
                // before the retry below is attempted.
                InicializaServer();
                var pResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return pResult == null ? DBNull.Value : pResult;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                // No separator is added here, so the text reads as the type name run straight into
                // Message, e.g. "System.TimeoutException" followed directly by the Spanish text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on channel or timeout errors.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The COM side may pass a null string. It is replaced with "" before being sent.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] loc_params;
            // The service expects an array. A DBNull becomes {""}, a single value such as 5
            // becomes {5}, and an existing object[] is sent as is.
            if (Params is object[])
                loc_params = (object[])Params;
            else
                loc_params = new object[] { Params };

            try
            {
                // Any array the server returns in loc_params is discarded. The caller always gets
                // "" back in Params after a successful call.
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loc_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loc_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and sends the request again.
                // An exception on that second call leaves unwrapped.
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loc_params, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] loc_data;
            // Any non-DBNull value must already be an object[]. The cast runs before the try, so
            // an InvalidCastException reaches the caller unwrapped, not as COMException.
            if (!(Data is DBNull))
                loc_data = (object[])Data;
            else
                loc_data = new object[] { "" };

            try
            {
                return com.AS_DataRequest(ProviderName, loc_data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // The request is resent once on a new channel. A timeout below does not reconnect,
                // so the old channel stays in place.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, loc_data);
            }
            catch (TimeoutException exM)
            {
                throw new COMException(exM.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same reconnect-once-on-channel-error pattern as AS_DataRequest, with no arguments to
        /// convert.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exM)
            {
                throw new COMException(exM.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// OwnerData is passed by ref to both the first attempt and the retry after a channel
        /// error.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exM)
            {
                throw new COMException(exM.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Row is forwarded as is, with no DBNull or array conversion. It reconnects and retries
        /// once on channel errors only.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exM)
            {
                throw new COMException(exM.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Never reconnects. A channel error becomes a COMException carrying the exception's own
        /// message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException exM)
            {
                throw new COMException(exM.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in; // Guardo la conexión al servidor en una variable global para inicializar servidor en caso de caída del servidor
                // A non-array input throws InvalidCastException, which the last handler wraps in a
                // COMException with only the message.
                object[] loc_p_data_in = (object[])p_data_in;
                object[] loc_pDataOut;
                int result = com.ProgramLogin(loc_p_data_in, out loc_pDataOut, out p_txtError);
                p_data_out = loc_pDataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Channel errors and timeouts do not throw. They return 0, a boxed 0 in p_data_out
                // and the exception text, which InicializaServer recognizes as a failed login.
                p_data_out = 0; p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            { p_data_out = 0; p_txtError = ex.Message; return 0; }
            catch (Exception ex)
            { throw new COMException(ex.Message); }
        }

        /// <summary>
        /// DBNull input is sent as {""}. Any other value must be an object[], and that cast runs
        /// outside the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] loc_pDataIN;
            if (pDataIN is DBNull)
                loc_pDataIN = new object[] { "" };
            else
                loc_pDataIN = (object[])pDataIN;

            try
            {
                object[] loc_pDataOut;
                int result = com.Generic(loc_pDataIN, out loc_pDataOut);
                pDataOUT = loc_pDataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Channel errors are not retried here. The caller gets the type name followed by
                // Message.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException exM)
            {
                throw new COMException(exM.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// From here on, the prefix and message are separated by two spaces, and no method below
        /// except EjecutarSQL reconnects.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException exM)
            { throw new COMException(exM.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException exM)
            { throw new COMException(exM.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so non-array input becomes a COMException with the
                // InvalidCastException type name.
                object[] loc_pArrPrograma = (object[])pArrPrograma;
                object[] loc_pDataOut;
                com.BuscarPathProgramaArreglo(loc_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out loc_pDataOut);
                pDataOUT = loc_pDataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exM)
            {
                throw new COMException(exM.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast of pDataIN is inside the try, so a non-array input is wrapped like any other
        /// error.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] loc_pDataIn = (object[])pDataIN;
                return com.GenerarRMT(loc_pDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException exM)
            { throw new COMException(exM.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        /// <summary>
        /// Same wrapping as GenerarRMT. The operation returns nothing.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] loc_pDataIn = (object[])pDataIN;
                com.AsignaEmpresa(loc_pDataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException exM)
            { throw new COMException(exM.GetType().FullName + "  " + Message); }
            catch (Exception ex)
            { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        /// <summary>
        /// Retries once after reconnecting on channel errors. A failure on the retry propagates
        /// unwrapped. A timeout reconnects but returns the re-login message without running the
        /// statement again, since the server may already have run it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] loc_pDataIN = (object[])pDataIN;
                object[] loc_pDataOut;
                int result = com.EjecutarSQL(loc_pDataIN, out loc_pDataOut, out pStError);
                pDataOUT = loc_pDataOut;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because loc_pDataIN from the try block is not in scope
                // in this handler.
                object[] loc_pDataIN = (object[])pDataIN;
                object[] loc_pDataOut;
                int result = com.EjecutarSQL(loc_pDataIN, out loc_pDataOut, out pStError);
                pDataOUT = loc_pDataOut;
                return result;
            }
            catch (TimeoutException exM)
            {
                // The channel is rebuilt so the next call works, but the statement is not resent.
                // The caller gets a COMException instead.
                InicializaServer();
                throw new COMException(exM.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
    }

}
