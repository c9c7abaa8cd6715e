/*
 * Exposes a WCF application-server contract to COM clients by forwarding each call to a channel
 * held in g_canal. Set_Appserver must run first to build that channel, and ProgramLogin saves its
 * input so InicializaServer can later rebuild the channel and replay the login. Each method
 * converts COM-style arguments (DBNull, untyped object) into the object[] shapes the contract
 * expects and turns service exceptions into COMException. On CommunicationException or
 * TimeoutException, several methods reconnect through InicializaServer and retry the call once,
 * while the others report the inactivity message instead.
 */
using System.Runtime.InteropServices;
using System;
using Midas;

using System.ServiceModel;
using KactusDiscovery;
using AppServerClient.ServiceReference;

namespace AppServerClient
{

    /// <summary>
    /// ComVisible with AutoDual exposes this class's public methods directly to COM callers, and
    /// ProgId lets them create it by name. IDisposable lets .NET callers release the WCF channel
    /// deterministically.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("7D8281BE-8A0F-4221-838C-0AEF00DBA7A1")]
    [ProgId("KGnDtdtlBD.KGnDtdtl")]
    public class AppServerProxy : IAppServerProxy, IAppServer, IDisposable
    {
        /// <summary>
        /// User-facing text appended to the exception type name when a call is abandoned after a
        /// timeout or communication failure; for example, a timeout yields
        /// "System.TimeoutException" followed directly by this text, or separated by two spaces in
        /// some methods.
        /// </summary>
        string g_mensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public AppServerProxy()
        {             
        }
        #region Atributos para el ServidorDatosMT

        /// <summary>
        /// Rebuilds the channel from the server and service last given to Set_Appserver, then
        /// replays the login with the input saved by the last ProgramLogin call. A return value of
        /// 1 is treated as a failed login and surfaces as a COMException carrying the server's
        /// error text. Any exception from here propagates to the caller of the retrying method.
        /// </summary>
        private void InicializaServer()
        {
            // A new channel is needed because a channel that raised a communication error cannot
            // be reused for the retry.
            Set_Appserver(g_servidor, g_servicio);

            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Kept so InicializaServer can recreate the channel with the same endpoint.
        /// </summary>
        private string g_servidor;
        private string g_servicio;

        /// <summary>
        /// Null until Set_Appserver runs, so calling any service method first fails with a
        /// NullReferenceException that the general catch wraps as a COMException.
        /// </summary>
        IAppServerWcf g_canal;

        /// <summary>
        /// Holds the raw login input from the last ProgramLogin call so a reconnect can log in
        /// again with the same data.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the reconnect login's outputs; only g_Txterror is read, to build the failure
        /// message.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        public void Set_Appserver(string servidor, string servicio)
        {
            g_servidor = servidor;
            g_servicio = servicio;

            // Replaces any previous channel without closing it; only Dispose closes the current
            // channel.
            g_canal = new ServiceWrapper<IAppServerWcf>(servidor, servicio).Channel;
        }
        #endregion
        #region Métodos para el ServidorDatosMT

        /// <summary>
        /// Applies a client delta through the service. On a communication failure or timeout it
        /// reconnects and retries once, and any exception from that retry is not wrapped by the
        /// sibling handlers.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
            try
            {
                resultado = g_canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result comes back as DBNull.Value, which COM interop marshals as a null
                // variant instead of an empty one.
                if (resultado == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return resultado;
                }
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                resultado = g_canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return resultado;
                }
            }
            catch (TimeoutException)
            {
                InicializaServer();
                resultado = g_canal.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return resultado;
                }
            }
            catch (Exception ex)
            {
                // The full type name is prefixed without a separator, so the message reads, for
                // example, "System.InvalidCastException" immediately followed by the original
                // text.
                COMException comException = new COMException(ex.GetType().FullName + ex.Message);
                throw comException;
            }
        }
        /// <summary>
        /// Fetches records from a provider after normalising COM inputs: a null CommandText becomes
        /// "", and Params becomes an object[] as the contract requires. Like AS_ApplyUpdates, it
        /// retries once after reconnecting on communication or timeout errors.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                string CommandText, ref object Params, ref object OwnerData)
        {
            object apl;
            if (CommandText == null) { CommandText = ""; }
            // A DBNull Params is first replaced with "", so the branch below wraps it as the
            // one-element array {""}.
            if (Params is System.DBNull) { Params = ""; }

            object[] arrayParams;
            if (Params is object[] && !(Params is System.DBNull))
            {
                arrayParams = (object[])Params;
            }
            else
            {
                // A scalar or string Params is wrapped, so Params = 5 is sent as {5}.
                arrayParams = new object[1] { Params };
            }
            try
            {
                apl = g_canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
                // The caller always gets "" back in Params; whatever the service wrote into
                // arrayParams is discarded.
                Params = "";
                return apl;
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                apl = g_canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
                Params = "";
                return apl;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                apl = g_canal.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrayParams, ref OwnerData);
                Params = "";
                return apl;
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + ex.Message);
                throw comException;
            }
        }
        /// <summary>
        /// Sends a data request. A DBNull Data becomes {""}. Any other value is cast to object[]
        /// before the try block, so a non-array value throws InvalidCastException without
        /// COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrayData;
            if (!(Data is System.DBNull))
            {
                arrayData = (object[])Data;
            }
            else
            {
                arrayData = new object[1] { "" };
            }
            try
            {
                return g_canal.AS_DataRequest(ProviderName, arrayData);
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here; a timeout is reported with the
                // inactivity message instead.
                InicializaServer();
                return g_canal.AS_DataRequest(ProviderName, arrayData);
            }
            catch (TimeoutException ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + g_mensajeInactividad);
                throw comException;
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + ex.Message);
                throw comException;
            }
        }
        /// <summary>
        /// Same error policy as AS_DataRequest: retry once after reconnect on communication
        /// failure, inactivity message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return g_canal.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return g_canal.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + g_mensajeInactividad);
                throw comException;
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + ex.Message);
                throw comException;
            }
        }
        /// <summary>
        /// Forwards OwnerData by reference so the service's changes reach the COM caller; the retry
        /// policy matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return g_canal.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return g_canal.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + g_mensajeInactividad);
                throw comException;
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + ex.Message);
                throw comException;
            }
        }
        /// <summary>
        /// Row is passed through untouched as an object; same retry policy as AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return g_canal.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return g_canal.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + g_mensajeInactividad);
                throw comException;
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + ex.Message);
                throw comException;
            }
        }
        /// <summary>
        /// Never retries: both communication failures and timeouts become COMException, with the
        /// communication case reporting the original message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                g_canal.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (TimeoutException ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + g_mensajeInactividad);
                throw comException;
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + ex.Message);
                throw comException;
            }
        }

        #endregion
        #region ProgramLogin - ServidorDatosMT
        /// <summary>
        /// Logs in through the current channel and returns the service's code; InicializaServer
        /// treats 1 as failure. Communication failures and timeouts are not thrown: they return 0,
        /// put 0 in p_data_out and put the exception text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so even input that fails the cast replaces what a later
                // reconnect will replay.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last handler reports as
                // a COMException with the message only.
                object[] o = (object[])p_data_in;
                object[] result;
                int retorno = g_canal.ProgramLogin(o, out result, out p_txtError);
                // The object[] result is handed to COM as an untyped object.
                p_data_out = result;
                return retorno;

            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException ex)
            {
                // Returning 0 here lets a reconnect that fails to reach the server pass the
                // InicializaServer check, which only rejects 1.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
        }
        #endregion Login

        #region Generic - ServidorDatosMT
        /// <summary>
        /// Sends a generic request. A DBNull input becomes {""}, and other input is cast to
        /// object[] before the try block. Communication failures and timeouts are reported as
        /// inactivity and never retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] o;
            if (pDataIN is DBNull)
            {
                o = new object[1] { "" };
            }
            else
            {
                o = (object[])pDataIN;
            }
            try
            {
                object[] result;
                int retorno = g_canal.Generic(o, out result);
                pDataOUT = result;
                return retorno;
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + g_mensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + g_mensajeInactividad);
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + ex.Message);
                throw comException;
            }
        }
        #endregion

        #region BuscarFechaServidor - ServidorDatosMT
        /// <summary>
        /// Returns the server's date and time; failures are reported without reconnecting.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
               return g_canal.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw comException;
            }
        }
        #endregion BuscarFechaServidor
        #region ActualizarSalidas - ServidorDatosMT
        /// <summary>
        /// Forwards the code unchanged; same no-retry error policy as BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                g_canal.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw comException;
            }
        }
        #endregion ActualizarSalidas
        #region BuscarPathProgramaArreglo - ServidorDatosMT
        /// <summary>
        /// Casts the program array inside the try block, so an invalid argument is reported as a
        /// COMException with the type name prefixed. The server's object[] output is returned as an
        /// untyped object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] o = (object[])pArrPrograma;
                object[] result;
                g_canal.BuscarPathProgramaArreglo(o, pStParams, pStTipUsua, pStCodUsua, out result);
                pDataOUT = result;
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw comException;
            }
        }
        #endregion BuscarPathProgramaArreglo
        #region GenerarRMT - ServidorDatosMT
        /// <summary>
        /// Returns the service's integer result unchanged; the input must be an object[] or the
        /// cast fails inside the try block.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] o = (object[])pDataIN;
                return g_canal.GenerarRMT(o);

            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw comException;
            }
        }
        #endregion GenerarRMT
        #region AsignaEmpresa - ServidorDatosMT
        /// <summary>
        /// Same argument handling and no-retry policy as GenerarRMT, with no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] o = (object[])pDataIN;
                g_canal.AsignaEmpresa(o);
            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + g_mensajeInactividad);
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw comException;
            }
        }
        #endregion AsignaEmpresa
        #region EjecutarSQL - ServidorDatosMT
        /// <summary>
        /// Runs a request through the service and returns its code, output array and error text. On
        /// communication failure or timeout it reconnects, casts the input again and repeats the
        /// call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] o = (object[])pDataIN;
                object[] result;
                int retorno = g_canal.EjecutarSQL(o, out result, out pStError);
                pDataOUT = result;
                return retorno;

            }
            catch (FaultException ex)
            {
                COMException comException = new COMException(ex.Message);
                throw comException;
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] o1 = (object[])pDataIN;
                object[] result1;
                int retorno1 = g_canal.EjecutarSQL(o1, out result1, out pStError);
                pDataOUT = result1;
                return retorno1;
            }
            catch (TimeoutException)
            {                
                InicializaServer();
                object[] o1 = (object[])pDataIN;
                object[] result1;
                int retorno1 = g_canal.EjecutarSQL(o1, out result1, out pStError);
                pDataOUT = result1;
                return retorno1;
            }
            catch (Exception ex)
            {
                COMException comException = new COMException(ex.GetType().FullName + "  " + ex.Message);
                throw comException;
            }
        }
        #endregion EjecutarSQL
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #region IDisposable Members
        /// <summary>
        /// Releases the current channel: a faulted channel is aborted, because Close on a faulted
        /// WCF channel throws, and any other channel is closed normally. The cast assumes the
        /// channel object also implements IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (g_canal != null)
            {
                IClientChannel channel = (IClientChannel)g_canal;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
        #endregion
    }
}
