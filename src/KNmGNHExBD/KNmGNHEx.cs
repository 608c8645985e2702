/*
 * Exposes a WCF service to COM clients, chiefly the Midas.IAppServer provider calls plus a set of
 * custom operations, by forwarding each call to a channel proxy held in one field. A caller first
 * runs Set_Appserver and then ProgramLogin; both remember their inputs so the bridge can later
 * rebuild the channel and log in again on its own. Each method maps WCF errors to COMException.
 * Several methods instead reconnect once after a communication failure and repeat the call, and
 * some also do so after a timeout. Dispose closes or aborts whatever channel is current at the
 * time.
 */
namespace KNmGNHExBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusDiscovery;
    using KNmGNHExBD.ServiceReference;

    /// <summary>
    /// COM contract for the operations beyond IAppServer; the fixed Guid is the identity COM
    /// clients bind to, so changing it or the member order breaks existing callers. Arrays travel
    /// as object so COM variants can carry them.
    /// </summary>
    [ComVisible(true)]
    [Guid("57B94884-58B5-4594-BB9E-DCAE071B9880")]
    public interface IAppServerBridge
    {
        /// <summary>
        /// Must be called before any other member, since it creates the channel every call uses.
        /// </summary>
        void Set_Appserver(string serverAddress, string serviceName);
        /// <summary>
        /// A return value of 1 means the login failed; InicializaServer relies on that value.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// COM-creatable class registered under the ProgId shown. AutoDual also exposes the class
    /// members themselves to late-bound and early-bound COM clients.
    /// </summary>
    [ComVisible(true)]
    [Guid("9AADD9A4-B8A3-4B2B-A5C0-621CB479CE00")]
    [ProgId("KNmGNHExBD.KNmGNHEx")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class AppServerBridge : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy that every call goes through; it stays null until Set_Appserver runs.
        /// Before that, calls fail inside their try blocks and come back as COMException.
        /// </summary>
        IKNmGNHExWCF com;

        /// <summary>
        /// Input of the most recent ProgramLogin call, replayed by InicializaServer when it
        /// reconnects.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Output and error text of the replayed login; InicializaServer reads only the error text,
        /// and only when the login returns 1.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Address and service name kept from Set_Appserver so that InicializaServer can build a
        /// new channel after a failure.
        /// </summary>
        string g_serverAddress;
        string g_serviceName;

        /// <summary>
        /// Message shown when a timeout (and in some methods a communication failure) is not
        /// retried; it is appended to the exception type name in place of the exception's own text.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does nothing; the object is unusable until Set_Appserver is called.
        /// </summary>
        public AppServerBridge()
        {
        }

        //Metodo que Inicializa el Cliente WCF
        void InicializaServer()
        {
            //Inicializa la conexion al Servidor
            Set_Appserver(g_serverAddress, g_serviceName);

            //Loguea al Usuario en el Servidor
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);

        }

        //Metodo para inicializar el Cliente
        public void Set_Appserver(string serverAddress, string serviceName)
        {
            // Stored before the channel is built so that a reconnect repeats exactly the same
            // setup.
            g_serverAddress = serverAddress;
            g_serviceName = serviceName;

            // Replaces the proxy reference with a new channel from ServiceWrapper; calls in
            // progress on other threads would see the new one.
            com = new ServiceWrapper<IKNmGNHExWCF>(serverAddress, serviceName).Channel;

        }

        /// <summary>
        /// Retry pattern: on CommunicationException or TimeoutException it reconnects, logs in
        /// again with g_data_in, and calls once more. An exception thrown inside a catch block is
        /// not handled by the sibling catches, so a second failure reaches the COM caller as the
        /// raw .NET exception.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must stay first;
            // otherwise server-side faults would trigger a reconnect instead of being reported.
            try
            {
                // A null result becomes DBNull, which COM receives as a Null variant rather than
                // Empty.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (FaultException e)
            {
                // A server fault passes through with only its own message text, without the type
                // name.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (Exception x)
            {
                // The type name and message are joined with no separator, for example
                // "System.InvalidCastExceptionSpecified cast...".
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// Normalises arguments for the array-typed contract. A null CommandText becomes "". Params
        /// that is DBNull becomes [""], a scalar such as 5 becomes [5], and an object[] is passed
        /// as it is.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] a;
            if (Params is object[])
                a = (object[])Params;
            else
            {
                a = new object[1];
                a[0] = Params;
            }
            try
            {
                // The server may change a through ref, but that array is not handed back; Params
                // is always reset to "" on success.
                object r = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a, ref OwnerData);
                Params = "";
                return r;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The retry sends the same array a. The failed call did not return, so a holds
                // what was built before the try.
                InicializaServer();
                object b = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a, ref OwnerData);
                Params = "";
                return b;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object b = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref a, ref OwnerData);
                Params = "";
                return b;
            }
            catch (Exception x)
            {
                throw new COMException(x.GetType().FullName + x.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull, which becomes [""], or an object[]. The cast sits before the try,
        /// so any other type raises InvalidCastException directly instead of a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] a;
            if (!(Data is DBNull))
                a = (object[])Data;
            else
            {
                a = new object[1];
                a[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, a);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Only communication failures are retried here; a timeout is reported with Message
                // and no reconnect.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, a);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same handling as AS_DataRequest: one reconnect-and-retry on communication failure, while
        /// timeouts are reported with Message.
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
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_GetProviderNames; OwnerData flows through by ref on both the
        /// first call and the retry.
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
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded untouched as object, unlike the methods that wrap their arguments in
        /// arrays.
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
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// No reconnect at all: a communication failure is reported with its own message and a
        /// timeout with Message.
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
            catch (CommunicationException x)
            {
                throw new COMException(x.Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Saves the input before calling, so a later reconnect replays this login whatever its
        /// outcome.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] pDataOUT;
                // The contract needs object[]; any other input raises InvalidCastException, which
                // the last catch turns into a COMException with the message only.
                var r = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;

                return r;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication failures do not throw: the call returns 0, with p_data_out set to
                // a boxed 0 and the error text in p_txtError. Since 0 is not 1, InicializaServer
                // goes on to the retry call even when the re-login could not reach the server.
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
        /// A DBNull input becomes [""]; anything else must be object[], and that cast happens
        /// outside the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIN;
            if (pDataIN is DBNull)
            {
                _pDataIN = new object[1];
                _pDataIN[0] = "";
            }
            else
                _pDataIN = (object[])pDataIN;

            try
            {
                object[] _pDataOUT;
                int _r = com.Generic(_pDataIN, out _pDataOUT);
                pDataOUT = _pDataOUT;
                return _r;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the retrying methods, a communication failure here is reported with
                // Message and does not reconnect.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This and the following methods share one pattern without retries. Communication and
        /// timeout failures are reported as type name, two spaces and Message, and other errors as
        /// type name, two spaces and their own text.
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
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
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
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast sits inside the try, so an input that is not an array is reported as a
        /// COMException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] _pDataOUT;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's integer result unchanged; the cast of pDataIN to object[] is inside
        /// the try.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as GenerarRMT, but without a result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Uses the AS_ApplyUpdates retry pattern with a single reconnect and re-run after a
        /// communication failure or a timeout; failures during the retry are not caught.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] _pDataOUT;

                int _r = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;

                return _r;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnecting replaces com, so the retry goes to the new channel while using the
                // same pDataIN.
                InicializaServer();
                object[] _pDataOUT;

                int _r = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;

                return _r;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] _pDataOUT;

                int _r = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;

                return _r;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Releases only the current channel. A channel in the Faulted state must be aborted,
        /// because Close on a faulted WCF channel throws.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // The cast works because WCF channel proxies implement IClientChannel.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
}
