/*
 * Exposes a session-based service channel to COM clients, turning variant arguments into the
 * object[] the contract expects and service errors into COMException. Set_Appserver creates the
 * channel and records the endpoint; ProgramLogin then opens the session and keeps its input, so
 * InicializaServer can later rebuild the channel and log in again with the same data. Calls must
 * therefore follow Set_Appserver and ProgramLogin. Several calls use that re-login to retry once
 * after a communication error, while the others only report it. Dispose closes the channel, or
 * aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KBpGapReBD.ServiceReference;
namespace KBpGapReBD
{
    /// <summary>
    /// AutoDual exposes all public methods of the class to COM, including the Midas.IAppServer ones
    /// and Dispose, not just IKBpGapRe; the ProgId is the name COM clients create it by.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("B9CA09AA-9B0D-4BCB-93BF-DAA699209630")]
    [ProgId("KBpGapReBD.KBpGapRe")]
    public class KBpGapRe : IKBpGapRe, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy channel for the session-based contract, replaced by Set_Appserver, which every
        /// re-login goes through; each call reads it at call time, so a resend after
        /// InicializaServer uses the new channel. It is cast to IClientChannel to abort or close
        /// it.
        /// </summary>
        IKBpGapReWCF com;
        /// <summary>
        /// User-facing text appended to exception type names for timeouts and, in several methods,
        /// communication errors; it tells the user the idle time was exceeded and asks them to sign
        /// in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, kept by ProgramLogin so InicializaServer can log in again with the
        /// same data after the channel is rebuilt.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These two receive the output and error text of a re-login; g_Txterror becomes the
        /// COMException message when that login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Endpoint values saved by Set_Appserver and reused by InicializaServer to build a fresh
        /// channel to the same place.
        /// </summary>
        string g_address;
        string g_serviceName;

        #region kactusAppserver
        /// <summary>
        /// Rebuilds the channel and renews the session after a transport failure, using the saved
        /// endpoint and login data, so it only works once Set_Appserver and ProgramLogin have both
        /// run. A login result of 1 becomes a COMException carrying the server's error text; any
        /// other result counts as success. Callers run it inside catch blocks, so its exceptions
        /// reach the COM caller directly rather than any later catch clause.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_address, g_serviceName);
            // ProgramLogin turns transport errors into a 0 result, so a transport failure during
            // re-login does not throw here; it surfaces when the resent call fails.
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Also stores the values, so a later reconnect targets the same endpoint. The previous
        /// channel is aborted, so its session does not stay open.
        /// </summary>
        public void Set_Appserver(string address, string serviceName)
        {
            g_address = address;
            g_serviceName = serviceName;
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKBpGapReWCF>(address, serviceName).Channel;
        }

        void OnChannelFaulted(Object sender, EventArgs e)
        {
        }
        #endregion

        #region AppServer Methods
        /// <summary>
        /// Data-provider update call. Null results become DBNull for COM callers. A communication
        /// error triggers one re-login and one retry; if the retry fails, that exception reaches the
        /// caller as it is. A timeout also renews the session, but the call is not sent again, as the
        /// server may already have applied the update.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out
        int ErrorCount, ref object OwnerData)
        {
            object res;
            try
            {
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null)
                    return System.DBNull.Value;
                else
                    return res;
            }
            catch (System.ServiceModel.FaultException exf)
            {
                // Server faults are passed on with their own message only. FaultException derives
                // from CommunicationException, so this handler has to stay ahead of the next one,
                // or faults would trigger a re-login and resend.
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // Re-login replaces com, so the resend below goes over the new channel with the
                // same Delta and OwnerData.
                InicializaServer();
                object datares = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (datares == null)
                    return System.DBNull.Value;
                else
                    return datares;
            }
            catch (System.TimeoutException tex)
            {
                InicializaServer();
                // Type name and message are joined with no separator, e.g.
                // "System.TimeoutException" directly followed by the inactivity text.
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                // Any other error is reported as its full type name followed directly by its
                // message, so COM clients can still tell error kinds apart.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises COM arguments into what the contract expects before calling: a null
        /// CommandText becomes "", and Params always travels as an object[]. Unlike most calls
        /// here, both a communication error and a timeout lead to re-login and one resend of the
        /// same arguments.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            // DBNull from a COM caller becomes an empty string, which the next step then wraps, so
            // Params = DBNull is sent as { "" }.
            if (Params is System.DBNull)
                Params = "";
            object[] arrParams;
            if (Params is System.Object[])
                arrParams = (System.Object[])Params;
            else
            {
                // A single non-array value is wrapped in a one-element array, e.g. Params = 5 is
                // sent as { 5 }; an existing object[] is sent unchanged.
                arrParams = new System.Object[1];
                arrParams[0] = Params;
            }
            object datares;
            try
            {
                datares = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // Whatever the service writes back through ref stays in arrParams; the caller's
                // Params is reset to an empty string on every successful path instead of receiving
                // it.
                Params = "";
                return datares;
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                datares = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return datares;
            }
            catch (System.TimeoutException tex)
            {
                // A timeout is handled like a communication error here: new session, then the same
                // request once more; an error from either step reaches the caller unconverted.
                InicializaServer();
                datares = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return datares;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[]; the cast sits outside the try, so any other type
        /// fails with InvalidCastException instead of a COMException. DBNull is sent as { "" }.
        /// Communication errors get one re-login and resend; timeouts are only reported.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            if (!(Data is System.DBNull))
                arrData = (System.Object[])(Data);
            else
            {
                arrData = new System.Object[1];
                arrData[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same error policy as AS_DataRequest: one re-login and resend on a communication error,
        /// timeouts reported with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData goes to the service by ref and comes back updated from it. Error handling
        /// matches AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed through as it is, with no DBNull or array normalising. Error handling
        /// matches AS_GetProviderNames.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The only AS_ call that does not resend after a communication error: the caller gets a
        /// COMException with just that error's message, and the session is not renewed here.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region Operaciones

        /// <summary>
        /// Opens the server session for this channel. The int result is passed through from the
        /// service, and InicializaServer reads 1 as failure. Transport errors and timeouts do not
        /// throw: they come back as result 0 with the error text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so the data is kept for later re-logins even
                // if this attempt fails.
                g_data_in = p_data_in;
                // A non-array argument throws InvalidCastException here, which the last handler
                // turns into a COMException with only its message.
                object[] arrIN = (object[])p_data_in;

                object[] arrOut; int iRes = com.ProgramLogin(arrIN, out arrOut, out p_txtError);

                p_data_out = arrOut;
                return iRes;
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                // p_data_out becomes the boxed integer 0 rather than an array on this path.
                p_data_out = 0;
                p_txtError = cex.Message;
                return 0;
            }
            catch (System.TimeoutException tex)
            {
                p_data_out = 0;

                p_txtError = tex.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }


        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] arrIN;
            // DBNull input is sent as { "" }; anything else must be an object[], and the cast is
            // outside the try, so a wrong type throws InvalidCastException directly. Transport
            // errors and timeouts are reported, not retried.
            if (pDataIN is System.DBNull)
            {
                arrIN = new object[1];
                arrIN[0] = "";
            }
            else
                arrIN = (object[])pDataIN;

            try
            {
                object[] arrOut; int res = com.Generic(arrIN, out arrOut);
                pDataOUT = arrOut;
                return res;
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + this.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Returns the server's date and time. No retry; errors are wrapped with two spaces between
        /// type name and message, as in the methods below.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Passes pStCodProg through to the service; no result, no retry, errors reported as in
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument reaches the caller as a
                // COMException from the last handler.
                object[] arr = (object[])(pArrPrograma);
                object[] arrOut;
                com.BuscarPathProgramaArreglo(arr, pStParams, pStTipUsua, pStCodUsua, out arrOut);
                // The object[] from the service is handed back as a COM variant; pDataOUT is not
                // assigned on any error path, which the compiler allows because every catch
                // throws.
                pDataOUT = arrOut;
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same cast and error handling as BuscarPathProgramaArreglo; the int result is
                // passed through unchanged.
                Object[] arrIN = (object[])(pDataIN);
                return com.GenerarRMT(arrIN);
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Passes the array to the service with no result and no retry on transport errors.
                Object[] arrIN = (object[])(pDataIN);
                com.AsignaEmpresa(arrIN);
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                throw new System.Runtime.InteropServices.COMException(cex.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Input must be an object[]. A communication error leads to one re-login and the same
        /// request sent again; an error on that second attempt goes to the caller unwrapped. A
        /// timeout also renews the session, but the request is not sent again, as the server may
        /// already have run the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                Object[] arrIN = (object[])(pDataIN);
                object[] arrOut; int iRes = com.EjecutarSQL(arrIN, out arrOut, out pStError);
                pDataOUT = arrOut;
                return iRes;
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                // arrIN is declared again because the try block's variable is out of scope in the
                // handler.
                Object[] arrIN = (object[])(pDataIN);
                object[] arrOut; int iRes = com.EjecutarSQL(arrIN, out arrOut, out pStError);
                pDataOUT = arrOut;
                return iRes;
            }
            catch (System.TimeoutException tex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + "  " + this.Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Does not renew the session: transport errors and timeouts come back as result 0, with
        /// pDataOut set to the integer 0 and the error message in pStError, like ProgramLogin.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] arrIN = (object[])(pDataIn);
                object[] arrOut; int iRes = com.Procesar(arrIN, out arrOut, out pStError);
                pDataOut = arrOut;
                return iRes;
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                pDataOut = 0;
                pStError = cex.Message;
                return 0;
            }
            catch (System.TimeoutException tex)
            {
                pDataOut = 0;
                pStError = tex.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Retried once after re-login on a communication error or timeout, like AS_GetRecords.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                Object[] arrIN = (object[])(pDataIn);
                object[] arrOut; int iRes = com.Progreso(arrIN, out arrOut, out pStError);
                pDataOut = arrOut;
                return iRes;
            }
            catch (System.ServiceModel.FaultException exf)
            {
                throw new System.Runtime.InteropServices.COMException(exf.Message);
            }
            catch (System.ServiceModel.CommunicationException cex)
            {
                InicializaServer();
                Object[] arrIN = (object[])(pDataIn);
                object[] arrOut; int iRes = com.Progreso(arrIN, out arrOut, out pStError);
                pDataOut = arrOut;
                return iRes;
            }
            catch (System.TimeoutException tex)
            {
                InicializaServer();
                // The timeout path repeats the communication-error path line for line, sending the
                // same input on the renewed channel.
                Object[] arrIN = (object[])(pDataIn);
                object[] arrOut; int iRes = com.Progreso(arrIN, out arrOut, out pStError);
                pDataOut = arrOut;
                return iRes;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Releases the channel without renewing anything. A faulted WCF channel throws if closed,
        /// so it is aborted instead; otherwise Close lets the session end normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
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
    }
}
