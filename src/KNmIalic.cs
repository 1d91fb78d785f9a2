/*
 * Exposes a WCF data service to COM callers through the Midas IAppServer members and the IKNmIalic
 * members. Set_Appserver must run first: it stores the two endpoint values and opens the channel
 * held in com. ProgramLogin then stores its payload in g_data_in. The remaining members forward
 * their arguments to that channel and turn service errors into COMException text. Several of them
 * react to a broken connection by calling InicializaServer, which rebuilds the channel from the
 * stored values and replays the login before they try the call once more. Members differ in which
 * failures they retry, which they report through out parameters and which they rethrow.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KNmIalicBD.ServiceReference;
using KactusDiscovery;

namespace KNmIalicBD
{
    /// <summary>
    /// AutoDual exposes the class's own members to both early-bound and late-bound COM clients, and
    /// the ProgId lets scripts create the object by name.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.AutoDual), ComVisibleAttribute(true)]
    [Guid("5C0C8876-EE44-4DFA-A4AB-46B658B82D43")]
    [ProgId("KNmIalicBD.KNmIalic")]
    public class KNmIalic : IKNmIalic, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Service proxy created by Set_Appserver and null until then, so calling a data member
        /// first ends in its general catch with a COMException naming NullReferenceException.
        /// Set_Appserver and Dispose cast it to IClientChannel, so the proxy must implement that
        /// interface.
        /// </summary>
        private IDataService com;
        /// <summary>
        /// Login payload remembered by ProgramLogin so that InicializaServer can replay it after a
        /// reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output array of a replayed login; nothing else reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of a replayed login, which becomes the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint values kept by Set_Appserver so that InicializaServer can rebuild the channel
        /// with the same arguments.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Appended to the exception's full type name for timeouts and some communication failures,
        /// with no separator in the IAppServer members and two spaces in most others. It tells the
        /// user that the idle time was exceeded and asks them to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmIalic()
        {
        }

        #region IAppServer Members

        /// <summary>
        /// On a communication failure this reconnects, logs in again and retries once; an error
        /// during the retry is not caught here and leaves the method unwrapped. A timeout is not
        /// retried, because the server may already have applied the batch.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object obj;
            try
            {
                obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    // A null result is returned to COM as DBNull.Value, so the caller receives a
                    // null variant rather than an empty object reference.
                    return DBNull.Value;
                }
                return obj;
            }
            catch (FaultException faultException)
            {
                // Faults raised by the service keep only their message; the exception type name is
                // dropped.
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (obj == null)
                {
                    return DBNull.Value;
                }
                return obj;
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                // Any other failure, including a null com, becomes a COMException whose text is
                // the full type name directly followed by the message, for example
                // "System.NullReferenceException" joined to its message text.
                throw new COMException(exception1.GetType().FullName.ToString() + exception1.Message.ToString());
            }
        }

        /// <summary>
        /// Normalises the COM arguments before calling the service, which expects a string
        /// CommandText and an object[] Params. On a communication failure or a timeout it
        /// reconnects and retries once, and an exception thrown during that retry leaves the method
        /// unwrapped.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] strArrays;
            if (CommandText == null)
            {
                // A missing command text is sent to the service as an empty string.
                CommandText = "";
            }
            if (Params is DBNull)
            {
                // DBNull is replaced first, so the array built next holds an empty string rather
                // than DBNull.
                Params = "";
            }
            // Params is wrapped in a one-element array unless it already is one. A DBNull becomes
            // {""}, a scalar such as 5 becomes {5}, and an existing object[] is passed through
            // unchanged.
            if (!(Params is object[]) || Params is DBNull)
            {
                strArrays = new object[] { Params };
            }
            else
            {
                strArrays = (object[])Params;
            }
            object obj2;
            try
            {
                obj2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strArrays, ref OwnerData);
                // The caller's Params is reset to an empty string after the call, so any values
                // the service wrote back into strArrays are not returned to COM.
                Params = "";
                return obj2;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                obj2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strArrays, ref OwnerData);
                Params = "";
                return obj2;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is retried in the same way as a
                // communication failure.
                this.InicializaServer();
                obj2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref strArrays, ref OwnerData);
                Params = "";
                return obj2;
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + exception1.Message.ToString());
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;
            // Only DBNull is replaced, by {""}. Any other value is cast directly, so a non-array
            // Data throws InvalidCastException before the try block and reaches the caller without
            // being wrapped in a COMException.
            if (!(Data is DBNull))
            {
                data = (object[])Data;
            }
            else
            {
                data = new object[] { "" };
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and logs in again through InicializaServer, then retries once; an
                // error in the retry is not caught by the sibling handlers.
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + exception1.Message.ToString());
            }
        }

        /// <summary>
        /// Uses the same error mapping as AS_DataRequest: one reconnect-and-retry after a
        /// communication failure, and timeouts reported with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + exception1.Message.ToString());
            }
        }

        /// <summary>
        /// OwnerData travels by ref to the service and back. On the retry path, the value used is
        /// the one the caller passed in, unless the failed call had already replaced it.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + exception1.Message.ToString());
            }
        }

        /// <summary>
        /// Row and RequestType are forwarded untouched. Errors are handled as in AS_GetParams,
        /// including the single retry after reconnecting.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + exception1.Message.ToString());
            }
        }
        /// <summary>
        /// Unlike the other IAppServer members, this one never reconnects. A communication failure
        /// surfaces as a COMException carrying only its message, and Params and OwnerData go to the
        /// service exactly as the caller passed them.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + exception1.Message.ToString());
            }
        }

        #endregion

        #region IKNmIalic Members

        /// <summary>
        /// Returns the service's login result and passes its output array and error text through. A
        /// communication failure or timeout is not thrown: it is reported as a return of 0, with
        /// p_data_out set to the boxed integer 0 and p_txtError holding the exception message.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            int num;
            try
            {
                // Stored before the cast and the call, so the payload is remembered even when this
                // login fails, and InicializaServer replays it on the next reconnect.
                this.g_data_in = p_data_in;
                object[] objArray = (object[])p_data_in;
                object[] objArray1 = null;
                int num1 = this.com.ProgramLogin(objArray, out objArray1, out p_txtError);
                p_data_out = objArray1;
                num = num1;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                p_data_out = 0;
                p_txtError = communicationException.Message;
                num = 0;
            }
            catch (TimeoutException timeoutException)
            {
                p_data_out = 0;
                p_txtError = timeoutException.Message;
                num = 0;
            }
            catch (Exception exception1)
            {
                // Other failures keep only the message, without the type name that the other
                // members prepend.
                throw new COMException(exception1.Message);
            }
            return num;
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            int num;
            object[] objArray = null;
            // DBNull input becomes {""}. Any other non-array value fails the cast before the try
            // block and is therefore not wrapped in a COMException.
            if (pDataIN is DBNull)
            {
                objArray = new object[] { "" };
            }
            else
                objArray = (object[])pDataIN;

            try
            {
                object[] objArray1 = null;
                int num1 = this.com.Generic(objArray, out objArray1);
                pDataOUT = objArray1;
                num = num1;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                // A communication failure is not retried here; it is reported with the
                // idle-timeout text, in the same way as a timeout.
                throw new COMException(communicationException.GetType().FullName.ToString() + this.Message.ToString());
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + exception1.Message.ToString());
            }
            return num;
        }

        /// <summary>
        /// Reads the server's clock with no retry. Every kind of failure becomes a COMException
        /// whose text puts two spaces between the type name and the message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                DateTime dateTime = this.com.BuscarFechaServidor();
                return dateTime;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + "  " + exception1.Message.ToString());
            }
        }

        /// <summary>
        /// Uses the same error mapping as BuscarFechaServidor and never reconnects.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + "  " + exception1.Message.ToString());
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast runs inside the try block, so a non-array argument surfaces as a
                // COMException naming InvalidCastException. The service's output array is handed
                // back through pDataOUT.
                object[] objArray = (object[])pArrPrograma;
                object[] objArray1 = null;
                this.com.BuscarPathProgramaArreglo(objArray, pStParams, pStTipUsua, pStCodUsua, out objArray1);
                pDataOUT = objArray1;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + "  " + exception1.Message.ToString());
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer result unchanged. Cast and call errors are mapped
                // as in BuscarFechaServidor.
                object[] objArray = (object[])pDataIN;
                int numTemp = this.com.GenerarRMT(objArray);
                int num = numTemp;
                return num;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + "  " + exception1.Message.ToString());
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The company data must be an object[]; any other value reaches the caller as a
                // COMException naming InvalidCastException.
                object[] objArray = (object[])pDataIN;
                this.com.AsignaEmpresa(objArray);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + "  " + exception1.Message.ToString());
            }
        }

        /// <summary>
        /// On a communication failure this reconnects, logs in again and retries the same payload
        /// once. A timeout is not retried, because the server may already have run the SQL.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            int numTemp;
            int num;
            try
            {
                object[] objArray = (object[])pDataIN;
                object[] objArray1 = null;
                numTemp = this.com.EjecutarSQL(objArray, out objArray1, out pStError);
                pDataOUT = objArray1;
                num = numTemp;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The payload is cast again from pDataIN for the retry, so the output array and
                // error text come from the second call only.
                object[] objArray2 = (object[])pDataIN;
                object[] objArray3 = null;
                numTemp = this.com.EjecutarSQL(objArray2, out objArray3, out pStError);
                pDataOUT = objArray3;
                num = numTemp;
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName.ToString() + "  " + this.Message.ToString());
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + "  " + exception1.Message.ToString());
            }
            return num;
        }

        /// <summary>
        /// Mirrors the error handling of ProgramLogin: communication failures and timeouts return
        /// 0, with pDataOut set to the boxed 0 and pStError set to the exception message. Faults
        /// and other errors are thrown as COMException.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            int num;
            try
            {
                object[] objArray = (object[])pDataIn;
                object[] objArray1 = null;
                int num1 = this.com.Procesar(objArray, out objArray1, out pStError);
                pDataOut = objArray1;
                num = num1;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                pDataOut = 0;
                pStError = communicationException.Message;
                num = 0;
            }
            catch (TimeoutException timeoutException)
            {
                pDataOut = 0;
                pStError = timeoutException.Message;
                num = 0;
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + "  " + exception1.Message.ToString());
            }
            return num;
        }

        /// <summary>
        /// Retries once after reconnecting on both communication failures and timeouts, as
        /// AS_GetRecords does. An exception during the retry leaves the method unwrapped.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            int numTemp;
            int num;
            try
            {
                object[] objArray = (object[])pDataIn;
                object[] objArray1 = null;
                numTemp = this.com.Progreso(objArray, out objArray1, out pStError);
                pDataOut = objArray1;
                num = numTemp;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object[] objArray2 = (object[])pDataIn;
                object[] objArray3 = null;
                numTemp = this.com.Progreso(objArray2, out objArray3, out pStError);
                pDataOut = objArray3;
                num = numTemp;
            }
            catch (TimeoutException)
            {
                // Each retry path casts pDataIn afresh and replaces both outputs with those of the
                // second call.
                this.InicializaServer();
                object[] objArray4 = (object[])pDataIn;
                object[] objArray5 = null;
                numTemp = this.com.Progreso(objArray4, out objArray5, out pStError);
                pDataOut = objArray5;
                num = numTemp;
            }
            catch (Exception exception1)
            {
                throw new COMException(exception1.GetType().FullName.ToString() + "  " + exception1.Message.ToString());
            }
            return num;
        }

        #endregion
        /// <summary>
        /// Metodo para reconectar con el sesvidor WCF
        /// </summary>
        private void InicializaServer()
        {
            // The channel is rebuilt before the login is replayed, so that the login travels on
            // the new channel and not on the broken one.
            Set_Appserver(g_valueA, g_valueB);
            // A login result of 1 is raised with the service's error text. ProgramLogin turns its
            // own communication failures and timeouts into a return of 0, so those do not stop the
            // caller's retry here. ProgramLogin never calls InicializaServer, so a failed relogin
            // cannot loop.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Metodo para cambio de URL o IP del servidor.
        /// </summary>
        /// <param name="valueA">Le pasa el valor A del KVersiones</param>
        /// <param name="valueB">Le pasa el valor B del KVersiones</param>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Stored before the channel is replaced so that a later InicializaServer call uses the
            // same endpoint values.
            g_valueA = valueA;
            g_valueB = valueB;
            // The previous channel is aborted, as it may have failed; the new channel must be in
            // place before any other member is used.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IDataService>(valueA, valueB).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Dispose de la clase, para cerrar o abortar el canal
        /// </summary>
        public void Dispose()
        {
            // There is nothing to release when Set_Appserver was never called.
            if (com == null)
            {
                return;
            }
            // A faulted channel is aborted because WCF's Close throws on a faulted channel; a
            // healthy channel is closed gracefully instead.
            if (((IClientChannel)com).State == CommunicationState.Faulted)
            {
                ((IClientChannel)com).Abort();
            }
            else
            {
                ((IClientChannel)com).Close();
            }
        }
        #endregion


        
    }
}
