/*
 * Exposes a WCF session service to COM clients through one class that implements Midas.IAppServer
 * and IKFdPrivonix. Each call converts COM variants into the object arrays the service contract
 * expects, forwards them over one shared channel and turns service errors into COMException.
 * Set_Appserver stores the endpoint and opens the channel. ProgramLogin keeps its input so
 * InicializaServer can rebuild the channel and log in again after a communication failure or
 * timeout. After that rebuild, some methods resend the request once and others only report the
 * failure. Set_Appserver must run before any other call, and ProgramLogin must run before a
 * reconnect can restore the session.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using KactusDiscovery;

namespace KFdPrivonixBD
{
    /// <summary>
    /// ComVisible with a fixed Guid and ProgId lets COM clients create the class by name. AutoDual
    /// also exposes its public members on a dual class interface.
    /// </summary>
    [ComVisible(true)]
    [Guid("57FBAA76-3ABC-498E-826D-B24DDF58D7A3")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KFdPrivonixBD.KFdPrivonix")]
    public class KFdPrivonix : IKFdPrivonix, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended to the exception type name when a call fails by communication error or timeout.
        /// Methods from BuscarFechaServidor on put two spaces between them; the earlier ones put
        /// none.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Null until Set_Appserver runs, so an earlier call fails with a NullReferenceException
        /// that the general handler reports as a COMException.
        /// </summary>
        ServiceReference.IKFdPrivonixWCF com;
        /// <summary>
        /// Login payload from the last ProgramLogin call, replayed by InicializaServer after a
        /// reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These receive the results of a replayed login; g_Txterror becomes the message thrown
        /// when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint from the last Set_Appserver call, reused on every reconnect.
        /// </summary>
        private string g_host, g_port;
        #region Propiedades de la Interface

        /// <summary>
        /// Reopens the channel to the stored endpoint and logs in again with the stored payload.
        /// Only a result of 1 throws. Any other result, including the 0 ProgramLogin returns when
        /// the replayed login itself fails to communicate, returns normally and keeps the new
        /// channel. Because it runs inside catch blocks, anything it throws replaces the exception
        /// being handled.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// COM activation by ProgId needs a public parameterless constructor; no channel exists
        /// until Set_Appserver is called.
        /// </summary>
        public KFdPrivonix()
        {
        }

        /// <summary>
        /// On a communication failure or timeout this reconnects, but does not send the delta
        /// again, since the server may have applied it before the failure: the failure is reported
        /// as a COMException with the inactivity message. A null result becomes DBNull.Value,
        /// which COM interop passes as a null variant.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object retorno;
            // FaultException derives from CommunicationException, so its handler must come first
            // in every method. Otherwise a server-side fault would take the reconnect path instead
            // of passing through with its own message.
            try
            {
                retorno = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retorno == null) 
                { 
                    return DBNull.Value;
                }
                else
                {
                    return retorno;
                }
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            { 
                // If the replayed login returns 1, the caller sees the server's login error
                // instead of the inactivity message.
                InicializaServer();
                throw new COMException((ex.GetType().FullName + Message));
            }
            catch (TimeoutException ex) 
            { 
                InicializaServer();
                throw new COMException((ex.GetType().FullName + Message));
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull Params becomes an empty string, which the next step wraps as the array { ""
            // }.
            if (Params is DBNull)
            {
                Params = "";
            }

            object[] arrParams;

            // The contract takes object[], so an array is sent as it is and any other value is
            // wrapped. For example, Params = 5 is sent as { 5 }, and Params = { 1, 2 } is sent
            // unchanged.
            if (Params is object[])
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1] { Params };
            }

            object retorno;
            try
            {
                retorno = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Params is reset to an empty string for the COM caller, so no array the service
                // returns through arrParams is passed back.
                Params = "";
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Resends once over the new channel. This call sits inside the catch, so an
                // exception it raises reaches the caller as the channel threw it, not wrapped in a
                // COMException.
                object retorno2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return retorno2;
            }
            catch (TimeoutException)
            {
                // Unlike most other methods, a timeout here also reconnects and resends.
                InicializaServer();
                object retorno2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return retorno2;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            // Any Data other than DBNull must already be an object[]. The cast runs before the
            // try, so another type raises InvalidCastException unwrapped.
            if (!(Data is DBNull))
            {
                arrData = (object[])Data;
            }
            else
            {
                arrData = new object[1] { "" };
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures reconnect and resend once; a timeout just reports
                // the inactivity message.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
                // Reconnects and asks again once; as in AS_DataRequest, a timeout is not retried.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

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
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Neither failure type reconnects here, and a communication failure carries its
                // own message instead of the inactivity text.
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
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + Message));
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
                // Stored before the cast so InicializaServer can replay the same login; a value
                // that is not an object[] is still stored before the cast throws.
                g_data_in = p_data_in;

                object[] pDataInArr = (object[])p_data_in;

                object[] pDataOutArr;

                int retorno = com.ProgramLogin(pDataInArr, out pDataOutArr, out p_txtError);

                p_data_out = pDataOutArr;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication failures and timeouts do not throw. The caller gets 0 as the
                // result, a boxed 0 in p_data_out and the exception text in p_txtError, so it has
                // to check p_txtError as well as the result.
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
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        { 
            object[] arrData;
            // DBNull is sent as the one-element array { "" }. Anything else must already be an
            // object[], because the cast runs before the try.
            if (pDataIN is DBNull)
            {
                arrData = new object[1] { "" };
            }
            else
            {
                arrData = (object[])pDataIN;
            }

            try
            {
                object[] pDataOUTArr;

                int retorno = com.Generic(arrData, out pDataOUTArr);

                pDataOUT = pDataOUTArr;

                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // There is no reconnect here, so the channel stays as it is until Set_Appserver or
                // another method's handler rebuilds it.
                throw new COMException((ex.GetType().FullName + Message));
            }
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // No failure reconnects here; every message puts two spaces between the exception
                // type name and the text.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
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
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument is reported as a
                // COMException naming InvalidCastException.
                object[] pArrProgramaArr = (object[])pArrPrograma;

                object[] pvDataOUTArr;
                com.BuscarPathProgramaArreglo(pArrProgramaArr, pStParams, pStTipUsua, pStCodUsua, out pvDataOUTArr);
                pDataOUT = pvDataOUTArr;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDataINArr = (object[])pDataIN;
                return com.GenerarRMT(pDataINArr);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same pattern as GenerarRMT: cast to object[], forward the call, and never
                // reconnect on failure.
                object[] pDataINArr = (object[])pDataIN;
                com.AsignaEmpresa(pDataINArr);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Communication failures and timeouts trigger one reconnect, but the statement is not sent
        /// again, since the server may have run it before the failure: the failure is reported as
        /// a COMException with the inactivity message.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // A non-array argument fails this cast inside the try and becomes a COMException
                // without a reconnect.
                object[] pDataINArr = (object[])pDataIN;
                object[] pDataOUTArr;
                int retorno = com.EjecutarSQL(pDataINArr, out pDataOUTArr, out pStError);
                pDataOUT = pDataOUTArr;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException((ex.GetType().FullName + "  " + Message));
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Stores the endpoint values before opening the channel, so later reconnects use the same
        /// server. A channel from an earlier call is aborted first, since it is often faulted.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            // Stored before the new channel is built, so if building it throws, a later reconnect
            // still targets this endpoint.
            g_host = host;
            g_port = port;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<ServiceReference.IKFdPrivonixWCF>(host, port).Channel;            
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead, and any
        /// other channel is closed so the session ends normally. When Set_Appserver never ran there
        /// is nothing to release.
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
