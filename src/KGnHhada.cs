/*
 * Adapts a session-based WCF service to a COM server interface. COM callers pass variant-style
 * object arguments, which are turned into object arrays, forwarded through the channel in com, and
 * returned. Set_Appserver must run first to build that channel. ProgramLogin records its input so
 * InicializaServer can rebuild the channel and log in again. After a communication error or a
 * timeout, AS_ApplyUpdates, AS_GetRecords and EjecutarSQL reconnect and repeat once;
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams and AS_RowRequest repeat only after a
 * communication error; ProgramLogin returns 1; the rest throw, and service faults and other
 * exceptions are rethrown as COMException.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using KactusDiscovery;

namespace KGnHhadaBD
{
    /// <summary>
    /// AutoDual exposes the public members to COM clients for both early and late binding under the
    /// fixed GUID and ProgId, alongside the IAppServerCom and IAppServer interfaces.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("8BE83075-E5D3-4940-8FFB-CB9FBDD0ACB4")]
    [ProgId("KGnHhadaBD.KGnHhada")]

    public class KGnHhada : IAppServerCom, IAppServer, IDisposable
    {
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch must come first;
            // otherwise service-side faults would be treated as dropped connections and retried
            // instead of being rethrown as COMException.
            try
            {
                var lobjReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is replaced with DBNull.Value so the COM caller receives a null
                // variant rather than an empty one.
                if (lobjReturn == null)
                    return DBNull.Value;

                return lobjReturn;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects with the stored settings and login, then repeats the call once. The
                // repeat runs inside the catch block, so a second failure leaves the method as
                // thrown rather than wrapped in a COMException.
                InicializaServer();

                var lobjReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (lobjReturn == null)
                    return DBNull.Value;

                return lobjReturn;
            }
            catch (TimeoutException)
            {
                // A timeout is handled like a dropped connection: reconnect, then one repeat.
                InicializaServer();

                var lobjReturn = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (lobjReturn == null)
                    return DBNull.Value;

                return lobjReturn;
            }
            catch (Exception e)
            {
                // The full type name is prefixed to the message with no separator, e.g.
                // "System.InvalidCastException" immediately followed by its text.
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Normalizes the variant arguments before the call. A null CommandText becomes "", a
            // DBNull Params becomes "", and any non-array Params is wrapped. For example, Params =
            // 5 is sent as the one-element array {5}, while an object[] passes through unchanged.
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] param;
            if (Params is object[])
            {
                param = (object[])Params;
            }
            else
            {
                param = new object[1];
                param[0] = Params;
            }

            object lobjReturn;
            try
            {
                // param is passed by ref and the service may replace it, but that result is never
                // copied back: Params is reset to "" after every successful call.
                lobjReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return lobjReturn;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {

                // Same reconnect-and-repeat as AS_ApplyUpdates; the repeat reuses the already
                // normalized param.
                InicializaServer();
                lobjReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return lobjReturn;

            }
            catch (TimeoutException)
            {

                InicializaServer();
                lobjReturn = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return lobjReturn;

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;
            // The cast runs before the try block, so a Data that is neither DBNull nor an object[]
            // throws InvalidCastException to the caller without COM wrapping. DBNull is sent as
            // {""}.
            if (!(Data is DBNull))
            {
                data = (object[])Data;
            }
            else
            {
                data = new object[1];
                data[0] = "";
            }
            try
            {

                return com.AS_DataRequest(ProviderName, data);

            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {

                InicializaServer();
                return com.AS_DataRequest(ProviderName, data);

            }
            catch (TimeoutException e)
            {
                // Timeouts are not retried here. The caller gets the type name followed by the
                // inactivity text in Message, not the original exception text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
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

                // Only a communication error reconnects and repeats; a timeout falls through to
                // the inactivity message below.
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
                // As in AS_GetProviderNames, only a communication error gets the reconnect and
                // single repeat.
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
                // The repeat reuses the same Row and OwnerData after the channel and login are
                // rebuilt.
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
                // Unlike the other AS_ methods, a communication error here is not retried; its own
                // message is rethrown.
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

        /// <summary>
        /// Text used in place of the exception message for communication errors and timeouts that
        /// are not retried. It tells the user the inactivity time was exceeded and to sign in
        /// again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        
        public int ProgramLogin(object p_data_in, out object p_data_out,out string p_txtError)
        {
            
            try
            {
                // The raw input is kept before the cast so InicializaServer can replay the same
                // login after a reconnect. It is stored even if the cast or the call then fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the last catch turns into a
                // COMException carrying only the message.
                object[] pDataIN = (object[])p_data_in;
                object[] p_data_outX;
                var lintReturn = com.ProgramLogin(pDataIN, out p_data_outX, out p_txtError);
                p_data_out = p_data_outX;
                return lintReturn;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Network failures do not throw here; the caller gets 1 and the message in
                // p_txtError. Faults and other errors still throw.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
                
            }
            catch (TimeoutException e)
            {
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
            object[] param;
            // DBNull is sent as {""}. Anything else must be an object[], and because the cast is
            // outside the try, other types throw InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            {
                param = new object[1];
                param[0] = "";
            }
            else
            {
                param = (object[])pDataIN;
            }
            try
            {
                object[] outPutX;
                var lintResult = com.Generic(param, out  outPutX);
                pDataOUT = outPutX;
                return lintResult;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Neither a communication error nor a timeout reconnects here; both surface as the
                // type name plus the inactivity text.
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
                // From here on, type name and text are joined with two spaces, e.g.
                // "System.TimeoutException" followed by two spaces and the inactivity text.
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
                // The cast is inside the try, so a non-array pArrPrograma is reported as a
                // COMException through the last catch.
                object[] param = (object[])pArrPrograma;
                object[] pDataOUTX;
                com.BuscarPathProgramaArreglo(param, pStParams, pStTipUsua, pStCodUsua, out pDataOUTX);
                pDataOUT = pDataOUTX;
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


        public int GenerarRMT(object pDataIN)
        {
            
            try
            {
                // As in BuscarPathProgramaArreglo, a bad cast here is caught and wrapped with the
                // type name.
                object[] param = (object[])pDataIN;
                return com.GenerarRMT(param);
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

        public void AsignaEmpresa(object pDataIN)
        {
            
            try
            {
                object[] param = (object[])pDataIN;
                com.AsignaEmpresa(param);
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
        /// Combines the caller-supplied error output with the same reconnect policy as
        /// AS_ApplyUpdates.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT,out string pStError)
        {
            try
            {
                object[] param = (object[])pDataIN;
                object[] pDataOUTX;
                var lintReturn = com.EjecutarSQL(param, out pDataOUTX, out pStError);
                pDataOUT = pDataOUTX;
                return lintReturn;
            }
            catch (FaultException e)
            {

                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A dropped connection or a timeout triggers a reconnect and one repeat. The input
                // is cast again because param from the try block is out of scope in this catch.
                InicializaServer();

                object[] param = (object[])pDataIN;
                object[] pDataOUTX;
                var lintReturn = com.EjecutarSQL(param, out pDataOUTX, out pStError);
                pDataOUT = pDataOUTX;
                return lintReturn;

            }
            catch (TimeoutException)
            {
                InicializaServer();

                object[] param = (object[])pDataIN;
                object[] pDataOUTX;
                var lintReturn = com.EjecutarSQL(param, out pDataOUTX, out pStError);
                pDataOUT = pDataOUTX;
                return lintReturn;

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }
        }

        /// <summary>
        /// Channel built by Set_Appserver and null until then. A forwarding call before
        /// Set_Appserver raises NullReferenceException inside the try, which the general catch
        /// turns into a COMException.
        /// </summary>
        ServiceReference.IKGnHhadaWCF com;
        /// <summary>
        /// Last input passed to ProgramLogin, replayed by InicializaServer.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These two fields only receive the results of that replayed login.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Connection settings from the last Set_Appserver call, reused when reconnecting.
        /// </summary>
        string g_valueA;
        string g_valueB;

        private void InicializaServer()
        {

            // The channel is rebuilt first because the old one may be faulted. The new channel
            // starts a new session, so the stored login is replayed before the caller repeats its
            // request.
            Set_Appserver(g_valueA, g_valueB);

            // Calls the public ProgramLogin, so a network failure during this re-login also returns 1
            // and its text is thrown.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                
                // A return of 1, whether from a network failure or from the service, becomes an
                // exception carrying the error text, so the caller's repeat never runs.
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Keeps both values so a reconnect can rebuild the same channel. A new wrapper and channel
        /// are made on every call, and the old channel is aborted.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Abort ends the old channel at once without a closing exchange, which also works when
            // the channel is faulted.
            if (com != null) ((ICommunicationObject)com).Abort();
            var discoveryClient = new ServiceWrapper<ServiceReference.IKGnHhadaWCF>(valueA,valueB);
            com = discoveryClient.Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close the open connection to the appserver (WCF service in this case)
        /// </summary>
        public void Dispose()
        {

            // com is still null if Set_Appserver never ran; the cast then gives null and nothing
            // is closed.
            var channel = (ICommunicationObject)com;

            // Close on a faulted channel throws, so a faulted channel is aborted instead and any
            // other channel is closed normally.
            if (channel != null)
                if (channel.State == CommunicationState.Faulted) channel.Abort();
                else
                    channel.Close();
        }
    }
}
