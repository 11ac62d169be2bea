/*
 * Exposes the remote application service to COM clients. Each public method turns COM variants
 * into the arrays the service contract expects, calls the shared proxy in com, and reports service
 * failures as COMException. Set_Appserver must run first to build the channel, and then
 * ProgramLogin, whose input is kept so that InicializaServer can open a fresh channel and log in
 * again. Some methods react to a CommunicationException by doing that once and repeating the call;
 * timeouts mostly end with the stored inactivity text instead. Dispose closes the channel, or
 * aborts it if it has faulted.
 */
using System;
using KactusDiscovery;
using System.Runtime.InteropServices;
using KNmDisprBD.ServiceReference;

namespace KNmDisprBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmDisprBD.KNmDispr"), Guid("3D505C0D-3973-4E12-87CE-59A449315934")]
    public class KNmDispr : IKNmDispr, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// This proxy is shared by every call and stays null until Set_Appserver runs. Any call
        /// made before that fails inside its try block with a NullReferenceException, which the
        /// last catch wraps, e.g. "System.NullReferenceException" followed directly by its message.
        /// </summary>
        private IAppServerService com;
        /// <summary>
        /// This text is put after the exception type name when a lost connection or a timeout is
        /// reported to the COM caller instead of being retried.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// ProgramLogin saves its login input here, and InicializaServer replays it after a
        /// reconnect; g_data_out and g_Txterror only receive the results of that replayed login.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Set_Appserver saves the endpoint here, so that InicializaServer rebuilds the channel
        /// with the same host and port.
        /// </summary>
        private string g_host;
        private string g_port;

        public KNmDispr()
        {
        }

        /// <summary>
        /// A null result is returned as DBNull.Value, so the COM caller gets a null variant rather
        /// than an empty one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object tempVar = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (tempVar == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return tempVar;
                }
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // This clause must stay before the CommunicationException one because
                // FaultException derives from it; in the other order, a fault raised by the server
                // would trigger a reconnect and a second apply.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The channel is rebuilt, the login is replayed and the update is sent once more.
                // This repeated call is outside any try, so a second failure reaches the caller as
                // its own exception type and not as a COMException.
                InicializaServer();
                object tempVar2 = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (tempVar2 == null)
                {
                    return System.DBNull.Value;
                }
                else
                {
                    return tempVar2;
                }
            }
            catch (TimeoutException ex)
            {
                // A timed-out update may already have been applied by the server, so it is not sent
                // again. The caller gets the inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                // Other errors keep their type name in front of the message with no separator,
                // e.g. "System.InvalidCastException" followed directly by its text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// COM inputs are normalized before the call: a null CommandText becomes "", and Params
        /// becomes an object array. DBNull turns into { "" } and a single value such as 5 into { 5
        /// }, while an existing array passes unchanged.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is System.DBNull)
            {
                Params = "";
            }
            object[] Params_Object;
            if (Params is object[])
            {
                Params_Object = (object[])Params;
            }
            else
            {
                Params_Object = new object[] { Params };
            }

            try
            {
                object tempVar = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_Object, ref OwnerData);
                // Params is reset to "" after the call, so whatever the service writes back
                // through Params_Object is not returned to the COM caller.
                Params = "";
                return tempVar;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object tempVar2 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_Object, ref OwnerData);
                Params = "";
                return tempVar2;
            }
            catch (TimeoutException)
            {
                // Unlike the other wrappers, this one treats a timeout like a lost connection: it
                // reconnects, logs in again and reads once more, and again the repeated call is
                // outside any try.
                InicializaServer();
                object tempVar3 = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Params_Object, ref OwnerData);
                Params = "";
                return tempVar3;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Any value other than DBNull is cast to object[] before the try block, so a non-array
        /// argument escapes as an unwrapped InvalidCastException. DBNull is sent as { "" }.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] Data_Object;
            if (!(Data is System.DBNull))
            {
                Data_Object = (object[])Data;
            }
            else
            {
                Data_Object = new object[] { "" };
            }

            try
            {
                return com.AS_DataRequest(ProviderName, Data_Object);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, Data_Object);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Takes no input, so after a lost connection the call is repeated unchanged on the new
        /// channel; a timeout ends with the inactivity text.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// After a reconnect, the repeated call gets the same OwnerData reference, so the caller
        /// sees only what the second call writes into it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is passed through as given, with no DBNull or array conversion; the error handling
        /// matches AS_GetParams.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ wrappers, this one does not retry a lost connection: the
        /// CommunicationException message goes straight to the caller as a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The input is saved in g_data_in before the cast, so InicializaServer replays it even
        /// when this call fails. Lost connections and timeouts do not throw: they return 0, set
        /// p_data_out to the boxed integer 0 and put the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                // The cast is inside the try, so a non-array input reaches the caller as a
                // COMException that holds only the cast error's message.
                object[] data_in = (object[])p_data_in;

                object[] data_out;
                int tempreturn = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return tempreturn;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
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
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// DBNull input becomes { "" }. Any other value is cast before the try, so a non-array
        /// input escapes as an InvalidCastException rather than a COMException. There is no
        /// reconnect: lost connections and timeouts both give the type name followed directly by
        /// the inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data_in;
            if (pDataIN is System.DBNull)
            {
                data_in = new object[] { "" };
            }
            else
            {
                data_in = (object[])pDataIN;
            }

            try
            {
                object[] data_out;
                int tempreturn = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return tempreturn;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The server's date and time are returned as they arrive. From here to AsignaEmpresa,
        /// failures join the type name and the text with two spaces, e.g. "System.TimeoutException"
        /// + "  " + the inactivity text, and nothing is retried.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The program code is passed through unchanged, and the method returns nothing.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The program array is cast inside the try, so a non-array argument ends up as a
        /// COMException with the type name in front. pDataOUT is assigned only on success, because
        /// every failure path throws.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] parrprograma = (object[])pArrPrograma;

                object[] data_out;
                com.BuscarPathProgramaArreglo(parrprograma, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The service's integer result is returned unchanged, and no failure leads to a reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] p_data_in = (object[])pDataIN;
                return com.GenerarRMT(p_data_in);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array input is reported with the same two-space
        /// format as a service error.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] p_data_in = (object[])pDataIN;
                com.AsignaEmpresa(p_data_in);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pDataOUT and pStError come from whichever call completes, the first one or the one
        /// repeated after a reconnect.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data_in = (object[])pDataIN;

                object[] data_out;
                int tempreturn = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return tempreturn;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The input is cast again here because data_in from the try block is out of scope
                // in the catch block. A lost connection re-runs the SQL once after logging in again.
                InicializaServer();
                object[] data_in = (object[])pDataIN;

                object[] data_out;
                int tempreturn2 = com.EjecutarSQL(data_in, out data_out, out pStError);
                pDataOUT = data_out;
                return tempreturn2;
            }
            catch (TimeoutException ex)
            {
                // The server may already have run the timed-out statement, so it is not run again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the saved endpoint and replays the saved login. The contract
        /// requires a session, so a new channel must log in again before other calls work on it.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);

            // Only a return value of 1 counts as failure and throws g_Txterror. A 0 from
            // ProgramLogin's connection or timeout handlers does not throw here, so the caller
            // goes on to its repeated call.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            // The endpoint is saved before the channel is built, so a later InicializaServer
            // rebuilds against the same host and port.
            g_host = host;
            g_port = port;

            // Each call replaces the channel and aborts the old one, which is faulted after a lost
            // connection and could not be closed.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // The new proxy is the Channel of a ServiceWrapper built with this host and port.
            com = new ServiceWrapper<IAppServerService>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted channel is aborted because closing it would throw; any other state is closed
        /// normally. com keeps its reference afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                    ((System.ServiceModel.IClientChannel)com).Abort();
                else
                    ((System.ServiceModel.IClientChannel)com).Close();
            }
        }

        #endregion
    }
}
