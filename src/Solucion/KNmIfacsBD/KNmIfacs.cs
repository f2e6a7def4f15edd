/*
 * Exposes a COM object that relays Midas IAppServer calls and a set of custom operations to a
 * session-based WCF service through one channel held in com. Set_Appserver builds that channel,
 * and ProgramLogin records its input so that InicializaServer can rebuild the channel and log in
 * again with the same data. Each member converts COM variants into the object[] shapes the
 * contract expects. It also maps WCF failures to COMException: faults pass on their message, and
 * timeouts and most communication errors carry the inactivity text in Message. The AS_ read
 * methods, except AS_Execute, answer a CommunicationException by reconnecting and retrying the
 * call once. Dispose closes or aborts the channel according to its state.
 */
using KNmIfacsBD.ServiceReference;
using KactusDiscovery;
using Midas;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmIfacsBD
{
    /// <summary>
    /// This class implements the interfaces IKNmIfacs and IAppServer
    /// over a WCF channel.
    /// The interface KNmIfacs let you:
    /// - Run Queries
    /// </summary>
    /// 
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("DF5683CE-28F9-4839-A5EF-6DFF594362EA"), ProgId("KNmIfacsBD.KNmIfacs")]
    public class KNmIfacs : IKNmIfacs, IAppServer, IDisposable
    {
        /// <summary>
        /// Service proxy, null until Set_Appserver runs; every member dereferences it, and
        /// InicializaServer replaces it.
        /// </summary>
        private IAppServerWcf com;
        /// <summary>
        /// Spanish text meaning that the idle time was exceeded and the user must sign in again; it
        /// is appended to timeout and communication errors.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Builds nothing: the caller must call Set_Appserver, and normally ProgramLogin, before
        /// using any other member.
        /// </summary>
        public KNmIfacs()
        {
        }

        /// <summary>
        /// Reconnects by rebuilding the channel from the stored g_valueA and g_valueB, then replays
        /// the last ProgramLogin input held in g_data_in. It depends on both Set_Appserver and
        /// ProgramLogin having run at least once.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);

            // ProgramLogin overwrites g_data_out and g_Txterror, so the text thrown here is the
            // service's error from the replayed login, or the timeout message when ProgramLogin
            // hit a timeout and returned -1.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Login input and output kept across calls; only g_data_in is read back, by
        /// InicializaServer.
        /// </summary>
        private object g_data_in, g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address values from the latest Set_Appserver, kept so that InicializaServer can rebuild
        /// the channel.
        /// </summary>
        private string g_valueA, g_valueB;

        /// <summary>
        /// Seteos Iniciales
        /// </summary>
        /// <param name="valueA"></param>
        /// <param name="valueB"></param>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Creates a new channel on each call and replaces the previous one in com.
            com = new ServiceWrapper<IAppServerWcf>(valueA, valueB).Channel;
        }

        #region Midas.IAppServer Members

        public object AS_ApplyUpdates(string ProviderName,
                                    object Delta,
                                    int MaxErrors,
                                    out int ErrorCount,
                                    ref object OwnerData)
        {
            try
            {
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM client receives a Null variant
                // instead of an empty reference.
                if (ret == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ret;
                }
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above the next one; otherwise a service fault would trigger a reconnect instead
                // of being reported.
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and retries once. The retry runs inside the catch clause, so an
                // exception it throws leaves the method without passing through the clauses below.
                InicializaServer();
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ret;
                }
            }
            catch (TimeoutException e)
            {
                // TimeoutException is not a CommunicationException, so it reaches this clause and
                // is reported with the inactivity message.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName,
                                        int Count,
                                        out int RecsOut,
                                        int Options,
                                        string CommandText,
                                        ref object Params,
                                        ref object OwnerData)
        {

            // The contract receives the command as a string, so a missing command is sent as empty
            // text.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull parameter is first turned into "" and then wrapped below, giving the
            // service { "" }.
            if (Params is DBNull)
            {
                Params = "";
            }

            Object[] vParams;
            // The contract takes object[]. An array is passed as it is, and a single value is
            // wrapped: for example, Params = 5 gives vParams = { 5 }.
            if (Params is object[])
            {
                vParams = (object[])Params;
            }
            else
            {
                vParams = new object[1];
                vParams[0] = Params;
            }

            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                // The caller's Params is reset to "" after the call, so the array the service may
                // return through ref vParams is not handed back.
                Params = "";
                return ret;
            }

            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The same vParams is resent on the retry after a reconnect.
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParams, ref OwnerData);
                Params = "";
                return ret;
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

        public object AS_DataRequest(string ProviderName,
                                               object Data)
        {
            object[] o;

            // Any value other than DBNull must be an object[]. The cast sits outside the try, so a
            // wrong type surfaces as InvalidCastException rather than COMException.
            if (!(Data is DBNull))
            {
                o = (object[])Data;
            }
            else
            {
                // DBNull is sent as a one-element array holding an empty string, the same shape
                // Generic uses.
                o = new object[1];
                o[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, o);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, o);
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

        public object AS_GetProviderNames()
        {
            try
            {
                // The result is returned without the null-to-DBNull mapping that AS_ApplyUpdates
                // applies.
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

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData travels by ref, so values the service sets reach the COM caller.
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

        public object AS_RowRequest(string ProviderName,
                                           object Row,
                                           int RequestType,
                                           ref object OwnerData)
        {
            try
            {
                // Row and RequestType pass to the service unchanged; only OwnerData comes back by
                // ref.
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
                // Unlike the other AS_ members, a communication error here is reported with its
                // own message and is not retried.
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
        #endregion

        #region Customized code
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so a later InicializaServer replays this
                // exact login even if the call below fails.
                g_data_in = p_data_in;
                // The cast is inside the try, so a non-array input is reported as COMException
                // through the general clause.
                object[] o = (object[])p_data_in;
                Object[] oOut;
                int opc;
                opc = com.ProgramLogin(o, out oOut, out p_txtError);
                p_data_out = oOut;
                return opc;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                if (((IClientChannel)com).State != CommunicationState.Opened)
                {
                    throw new COMException(e.Message);
                }
                else
                {
                    throw new COMException(e.Message);
                }
            }
            catch (TimeoutException e)
            {
                // A timeout does not throw: the method returns -1 with p_data_out set to boxed 0
                // and p_txtError set to the timeout text.
                p_data_out = 0;
                p_txtError = e.Message;
                return -1;
            }

            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            Object[] o;
            // DBNull is sent as { "" }. Any other value must be an object[], and the cast sits
            // outside the try.
            if (pDataIN is DBNull)
            {
                o = new object[1];
                o[0] = "";
            }
            else
            {
                o = (object[])pDataIN;
            }

            try
            {
                Object[] oOut;
                int opc;
                opc = com.Generic(o, out oOut);
                pDataOUT = oOut;
                return opc;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A communication error is reported with the inactivity message and is not
                // retried.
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
        /// Returns the date and time given by the service, so callers get the server clock, not the
        /// local one.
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

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                // Sends the program code as it is and returns nothing; every failure becomes
                // COMException.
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

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] oOut;
                // The cast is inside the try, so a non-array argument becomes COMException
                // carrying the type name and message.
                Object[] o = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(o, pStParams, pStTipUsua, pStCodUsua, out oOut);
                // The array returned by the service is handed back as a single variant.
                pDataOUT = oOut;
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
                // The service's integer result is returned as it stands.
                Object[] o = (object[])pDataIN;
                return com.GenerarRMT(o);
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
                Object[] o = (object[])pDataIN;
                // Returns nothing; the only sign of failure is a thrown COMException.
                com.AsignaEmpresa(o);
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
                Object[] o = (object[])pDataIN;
                Object[] oOut;
                int opc;
                // The status code and pStError come straight from the service; only a thrown
                // exception turns into COMException.
                opc = com.EjecutarSQL(o, out oOut, out pStError);
                pDataOUT = oOut;
                return opc;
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
        public int Procesar(object pDataIn, out object pDataOut, out String pStError)
        {
            try
            {
                // The cast is inside the try, so a wrong input type ends in the general clause.
                Object[] o = (object[])pDataIn;
                Object[] oOut;
                int opc;
                opc = com.Procesar(o, out oOut, out pStError);
                pDataOut = oOut;
                return opc;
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
                // Unlike ProgramLogin, a timeout returns 0, so the caller can tell it apart from a
                // normal result only through pStError and the boxed 0 in pDataOut.
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members
        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, so it is aborted; any other state is
        /// closed normally. Nothing happens if Set_Appserver never ran.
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
                    ((ICommunicationObject)com).Close();
                }
            }
        }
        #endregion
    }
}
