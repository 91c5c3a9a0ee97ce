/*
 * Exposes a remote service to COM clients. Each public method turns COM values (DBNull, boxed
 * object arrays) into the typed arguments of the IKNmPrvigWCF contract and forwards the call over
 * the channel held in com. Set_Appserver must run before any other call because it creates that
 * channel, and ProgramLogin should follow it because its input is kept for replay. When a call
 * fails with a CommunicationException, several methods call InicializaServer, which rebuilds the
 * channel from the stored host and port, logs in again with the stored input and repeats the call
 * once. Service faults and other exceptions reach COM callers as COMException, with a message
 * built from the caught exception.
 */
using System;
using System.Runtime.InteropServices;

using KNmPrvigBD.ServiceReference;
using KactusDiscovery;

namespace KNmPrvigBD
{
    /// <summary>
    /// COM clients bind to this interface through its Guid and member order, so adding, removing or
    /// reordering members changes the contract they see.
    /// </summary>
    [ComVisible(true)]
    [Guid("3A2553E8-C93D-4D82-85E8-98119FDE79FB")]
    public interface IKNmPrvig
    {
        void Set_Appserver(string host, string port);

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
    /// AutoDual exposes all public members, including the Midas.IAppServer ones, through a
    /// generated class interface. The ProgId lets COM clients create the object by name.
    /// </summary>
    [ComVisible(true)]
    [Guid("8B07EC0C-833A-4593-BBB4-678AD09A8A2A")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPrvigBD.KNmPrvig")]
    public class KNmPrvig : IKNmPrvig, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service. It stays null until the first Set_Appserver call, and each later
        /// call replaces it.
        /// </summary>
        IKNmPrvigWCF com;

        /// <summary>
        /// Input of the last ProgramLogin call, which InicializaServer replays after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Outputs of the replayed login. Only g_Txterror is read: it becomes the message of the
        /// COMException thrown when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint of the current channel, kept so InicializaServer can build the same connection
        /// again.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Appended to the exception type name when a call times out or, in several methods, when
        /// the connection fails. The Spanish text says the inactivity time was exceeded and asks
        /// the user to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        private void InicializaServer()
        {
            // The channel is rebuilt before the login because the contract requires a session, and
            // a new channel starts a new session on the server.
            Set_Appserver(g_host, g_port);

            // Replays the login from the last ProgramLogin call. Only a result of 1 stops the
            // retry with an exception; any other value lets the caller go on and repeat its
            // request.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller receives a null
                // variant instead of a null reference.
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // A fault is an error reported by the service itself, so its message is passed on
                // unchanged and the call is not repeated.
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The retry runs outside the try, so a second failure reaches the COM caller as
                // the raw exception, not as a COMException.
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (System.TimeoutException exc)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
            string CommandText, ref object Params, ref object OwnerData)
        {

            // COM callers may pass null text or a DBNull parameter. Both are replaced with empty
            // strings, so a DBNull Params is sent to the service as { "" }.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] lparams;

            // The service expects object[]. Any other value is wrapped in a one-element array,
            // e.g. a boxed int 5 is sent as { 5 }.
            if (Params is object[])
            {
                lparams = (object[])Params;
            }
            else
            {
                lparams = new object[1];
                lparams[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                // The COM caller gets Params back as an empty string. Any values the service
                // writes into lparams are not copied back.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (System.TimeoutException)
            {
                // Unlike most operations here, a timeout is handled like a communication failure:
                // reconnect, log in again and call once more.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lparams, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ldata;

            // Any value that is not DBNull is cast to object[]. The cast is outside the try, so a
            // non-array value raises an InvalidCastException that is not wrapped. DBNull is sent
            // as { "" }.
            if (Data is DBNull == false)
            {
                ldata = (object[])Data;
            }
            else
            {
                ldata = new object[1];
                ldata[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, ldata);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ldata);
            }
            catch (System.TimeoutException exc)
            {
                // Message is appended with no separator, e.g. "System.TimeoutException" directly
                // followed by the Spanish text.
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }

            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                // Unlike the other AS_ methods, a communication failure here is not retried. Its
                // message is passed on as a COMException.
                throw new COMException(exc.Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// No channel is created here. Until Set_Appserver runs, com is null, so e.g.
        /// AS_GetProviderNames throws a COMException whose text starts with
        /// System.NullReferenceException.
        /// </summary>
        public KNmPrvig()
        {
        }

        /// <summary>
        /// Each call replaces the channel with a new one built from these two values. The values
        /// are kept so InicializaServer can rebuild the same connection after a failure. The
        /// previous channel, often faulted by then, is aborted first.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            if (com != null) ((System.ServiceModel.IClientChannel)com).Abort();
            com = new ServiceWrapper<IKNmPrvigWCF>(host, port).Channel;
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so InicializaServer replays this exact login after a
                // reconnect. The value is kept even when the login fails.
                g_data_in = p_data_in;

                // p_data_in must be an object[]. Any other value throws an InvalidCastException,
                // which the last clause turns into a COMException.
                object[] data_in = (object[])p_data_in;
                object[] data_out;

                int Result = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;

                return Result;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                // A lost connection is reported through the return value instead of an exception:
                // 0, with a boxed 0 in p_data_out and the exception text in p_txtError.
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (System.TimeoutException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 0;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;

            // DBNull is sent as { "" }. A non-array value fails this cast outside the try, so the
            // InvalidCastException is not wrapped.
            if (pDataIN is DBNull)
            {
                data_in = new object[1];
                data_in[0] = "";
            }
            else
                data_in = (object[])pDataIN;

            try
            {
                object[] data_out;
                int Result = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return Result;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                // Communication failures are not retried here. The caller sees the exception type
                // name followed by Message.
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                // This method and the ones after it separate the type name from the text with two
                // spaces, unlike the AS_ methods and Generic.
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument becomes a COMException whose
                // text starts with System.InvalidCastException.
                object[] dataIn = (object[])pArrPrograma;
                object[] dataOut;

                com.BuscarPathProgramaArreglo(dataIn, pStParams, pStTipUsua, pStCodUsua, out dataOut);

                pDataOUT = dataOut;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input is cast inside the try, so a bad argument is reported like any other
                // unexpected exception.
                object[] dataIn = (object[])pDataIN;
                return com.GenerarRMT(dataIn);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] dataIn = (object[])pDataIN;
                com.AsignaEmpresa(dataIn);
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data_in = (object[])pDataIN;
                object[] data_out;
                int retorno = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;

                return retorno;
            }
            catch (System.ServiceModel.FaultException exc)
            {
                throw new COMException(exc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A communication failure is retried once after a reconnect and re-login. The
                // input is cast again because data_in from the try block is out of scope here.
                InicializaServer();

                object[] data_in = (object[])pDataIN;
                object[] data_out;

                int retorno = com.EjecutarSQL(data_in, out data_out, out pStError);

                pDataOUT = data_out;

                return retorno;
            }
            catch (System.TimeoutException exc)
            {
                // The server may already have run the statement, so it is not sent again.
                throw new COMException(exc.GetType().FullName + "  " + Message);
            }

            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        
        /// <summary>
        /// Calling Close on a faulted channel throws, so a faulted channel is aborted instead. com
        /// is not cleared, so later calls use the closed channel until Set_Appserver replaces it.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {                        
                    ((System.ServiceModel.IClientChannel)com).Close();                        
                }    
            }
        }
    }
}
