/*
 * Exposes a COM-visible object whose methods forward each call to a WCF session channel held in
 * com, converting COM arguments into the object arrays the service contract expects. Set_Appserver
 * must run first: it stores the server and port and opens the channel that every other method
 * uses. ProgramLogin records its input in g_data_in, so that for some methods a
 * CommunicationException or TimeoutException triggers InicializaServer, which reopens the channel,
 * logs in again with the same data and retries the call once. Service faults and the remaining
 * failures are rethrown as COMException for the COM caller, and Dispose closes or aborts the
 * channel.
 */
using System;

//Using reference para establecer conexiones
using Midas;
using System.Runtime.InteropServices;

using System.ServiceModel;//Conexion al WCF
using System.ServiceModel.Channels;//Conexion al WCF
using System.ServiceModel.Configuration;//Conexion al WCF
using KactusDiscovery;

namespace KRlFamilBD
{
    #region Contrato Com Interop
    /// <summary>
    /// The COM contract that callers bind to; the fixed Guid keeps the interface identity the same
    /// each time the assembly is registered.
    /// </summary>
    [Guid("39CC21B2-3428-4E0A-8F7C-DDC97FC7A429")]
    [ComVisible(true)]
    public interface IKRlFamil
    {
        /// <summary>
        /// Has to be called before any other member, because it creates the channel that they all
        /// dereference.
        /// </summary>
        void Set_Appserver(string server, string port);
        /// <summary>
        /// Returns the service's result code; a communication failure or timeout gives 0 with the
        /// exception text in p_txtError instead of an exception.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int DiviPol(object pDataIn, out object pDataOut, out string pStError);
    }
    #endregion

    /// <summary>
    /// AutoDual publishes every public member through a dual interface under this ProgId, including
    /// the IAppServer and Dispose methods that the COM interface above does not list.
    /// </summary>
    [Guid("06AE2C2F-DE1E-4C29-827E-79E409BE43C4")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("KRlFamilBD.KRlFamil")]
    public class KRlFamil : IKRlFamil, IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel to the service; null until Set_Appserver runs, and replaced by a new
        /// channel on each reconnect.
        /// </summary>
        private KRlFamilBD.ServiceReference.IKRlFamilWCF com = null;
        /// <summary>
        /// Input of the most recent ProgramLogin, kept so that InicializaServer can repeat that
        /// login after a reconnect.
        /// </summary>
        private object g_data_in = null;
        /// <summary>
        /// Receives the output and error text of the automatic re-login; the error text is read
        /// only when that login returns 1.
        /// </summary>
        private object g_data_out = null;
        private string g_Txterror = null;

        //lemamos Message para cuando el tiempo de inactividad expire
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private string g_server;
        private string g_port;

        /// <summary>
        /// Leaves com null, so the COM client has to call Set_Appserver before any service method.
        /// </summary>
        public KRlFamil()
        {
        }

        /// <summary>
        /// Builds a fresh channel and repeats the last login on it. A login result of 1 becomes a
        /// COMException carrying the service's error text, so the caller's retry never runs.
        /// Because ProgramLogin turns communication and timeout failures into a return of 0, a
        /// login that cannot reach the server does not throw here, and the retry still goes ahead
        /// on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            // g_server and g_port hold whatever the last Set_Appserver call received, so a
            // reconnect reaches the same service.
            Set_Appserver(g_server, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        #region Implementaciones

        #region Implementaciones delphi

        #region Implementacion de AppServer
        /// <summary>
        /// A null result is returned as DBNull.Value, which COM interop hands to the caller as a
        /// null variant rather than an empty one. A CommunicationException or TimeoutException
        /// leads to one reconnect and one retry. An exception raised inside those catch blocks is
        /// not caught by the sibling handlers, so it reaches the caller unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Normalises the COM inputs before sending them. A null CommandText becomes an empty
        /// string, and Params is wrapped into an object array unless it already is one. For
        /// example, a single string "x" goes out as a one-element array, and DBNull is first turned
        /// into "" and goes out as {""}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";

            if (Params == DBNull.Value)
                Params = "";

            object[] lobj;
            if (Params is object[] && Params != DBNull.Value)
                lobj = (object[])Params;
            else
            {
                lobj = new object[1];
                lobj[0] = Params;
            }
            object result;
            try
            {
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lobj, ref OwnerData);
                // Params is reset to an empty string on return, so anything the service wrote back
                // into lobj does not reach the caller.
                Params = "";
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry as AS_ApplyUpdates, used for both communication
                // failures and timeouts.
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lobj, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lobj, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Data must be an object array or DBNull, and DBNull is sent as a one-element array
        /// holding an empty string. The cast runs before the try block, so any other type raises an
        /// InvalidCastException that is not wrapped as a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] ldata;
            if (Data != DBNull.Value)
                ldata = (object[])Data;
            else
            {
                ldata = new object[1];
                ldata[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, ldata);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Only a communication failure leads to a reconnect and a retry here.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, ldata);
            }
            catch (TimeoutException ex)
            {
                // A timeout is not retried; the caller gets the exception type name followed
                // directly by the inactivity text held in Message.
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Takes no arguments. It follows the same pattern as AS_DataRequest: communication
        /// failures reconnect and retry once, while timeouts surface with the inactivity text.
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// OwnerData passes by reference to the service and back, and the retry after a reconnect
        /// reuses whatever value it holds at that point.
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Row is forwarded without a cast. As in AS_DataRequest, only communication failures
        /// reconnect.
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// Makes a single attempt. Communication failures and timeouts are both rethrown as
        /// COMException without reconnecting.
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
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion Implementacion de AppServer

        #region Implementaciones Classes
        /// <summary>
        /// Stores p_data_in in g_data_in before the cast and the call, so a later reconnect replays
        /// this input even if this attempt fails. p_data_in must be an object array.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] vgConnectParameters = (object[])p_data_in;
                object[] dataout;
                int retorno = com.ProgramLogin(vgConnectParameters, out dataout, out p_txtError);
                p_data_out = dataout;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A communication failure or timeout is reported through the return value 0, with
                // 0 in p_data_out and the exception text in p_txtError. Because of this,
                // InicializaServer does not throw for these failures.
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
            catch (Exception e)
            {
                // Other failures, including a p_data_in that is not an object array, become a
                // COMException with only the message and no type name.
                throw new COMException(e.Message);
            }
        }
        /// <summary>
        /// DBNull input is sent as a one-element array holding an empty string. Any other value
        /// that is not an array fails the cast outside the try block, and that exception is not
        /// wrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] ldata;
            if (pDataIN is DBNull)
            {
                ldata = new object[1];
                ldata[0] = "";
            }
            else
                ldata = (object[])pDataIN;
            try
            {
                object[] pDataout;
                int Regresa = com.Generic(ldata, out pDataout);
                pDataOUT = pDataout;
                return Regresa;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic never reconnects: communication failures and timeouts both report the
                // exception type name followed by the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        /// <summary>
        /// This method and those below it to DiviPol make a single attempt, and they put two spaces
        /// between the exception type name and the message.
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
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// pArrPrograma is cast inside the try block, so a value that is not an array ends up as a
        /// COMException whose text starts with the InvalidCastException type name.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataout;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataout);
                pDataOUT = pDataout;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Returns the service's integer unchanged; pDataIN must be an object array.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Forwards pDataIN as an object array and returns nothing; any failure reaches the caller
        /// as a COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Retries once after a reconnect on either a communication failure or a timeout, as
        /// AS_ApplyUpdates does. The cast sits inside the try block, so input that is not an array
        /// ends as a COMException with the exception type name.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] ldataInDelphi, dataoutToDelphi;
            int pResultado;
            try
            {
                ldataInDelphi = (object[])pDataIN;
                pResultado = com.EjecutarSQL(ldataInDelphi, out dataoutToDelphi, out pStError);
                pDataOUT = dataoutToDelphi;
                return pResultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The input is cast again because C# does not treat the assignment made in the try
                // block as definitely assigned inside a catch block.
                ldataInDelphi = (object[])pDataIN;
                pResultado = com.EjecutarSQL(ldataInDelphi, out dataoutToDelphi, out pStError);
                pDataOUT = dataoutToDelphi;
                return pResultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                ldataInDelphi = (object[])pDataIN;
                pResultado = com.EjecutarSQL(ldataInDelphi, out dataoutToDelphi, out pStError);
                pDataOUT = dataoutToDelphi;
                return pResultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Makes a single attempt. The service's return value, output array and error text pass
        /// through unchanged.
        /// </summary>
        public int DiviPol(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pDataout;
                int returnvalue = com.DiviPol((object[])pDataIn, out pDataout, out pStError);
                pDataOut = pDataout;
                return returnvalue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion Implementaciones Classes
        #endregion Implementaciones delphi

        #region Conexion
        /// <summary>
        /// Server and port are stored before the channel is built, so InicializaServer reuses them
        /// even if this call later fails.
        /// </summary>
        public void Set_Appserver(string server, string port)
        {
            g_server = server;
            g_port = port;
            
            // Each call creates a new channel. Once it is made, the previous one is aborted, as it
            // may be broken.
            var serviceWrapper = new ServiceWrapper<KRlFamilBD.ServiceReference.IKRlFamilWCF>(server, port);
            if (com != null)
                ((IClientChannel)com).Abort();
            // From here on, every forwarding method uses the new channel; failures on it lead back
            // through InicializaServer to this method.
            com = serviceWrapper.Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion Conexion
        #endregion Implementaciones

        /// <summary>
        /// A faulted channel is aborted, because calling Close on a faulted WCF channel throws;
        /// otherwise Close ends the session in an orderly way.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
    }
}
