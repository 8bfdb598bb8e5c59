using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace AppServerBridge
{
    [Guid("9CAE5CBD-FAD3-4DFA-A8C4-01A75A4A5D2B"), ProgId("DorteRa.PriveVio")]
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true)]
    public class AppServerComBridge : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        const string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private ServiceReference.IAppServerWcf com;
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        private string g_endpointName;
        private string g_address;

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            DateTime inicio = DateTime.Now;
            try
            {
                object result;

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return System.DBNull.Value;

                return result;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result;

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return System.DBNull.Value;

                return result;
            }
            catch (TimeoutException te)
            {
                if (DateTime.Now - inicio >= ((IContextChannel)com).OperationTimeout)
                    throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
                InicializaServer();
                object result;

                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return System.DBNull.Value;

                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";

            object[] vcMatrizParams;

            if (Params is object[])
                vcMatrizParams = (object[])Params;   
            else
            {   
                vcMatrizParams = new object[1];
                vcMatrizParams[0] = Params;
            }

            try
            {
                object result;
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vcMatrizParams, ref  OwnerData);
                Params = "";
                return result;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object result;
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vcMatrizParams, ref  OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object result;
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vcMatrizParams, ref  OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vcMatrizData;

            if (!(Data is System.DBNull))   
                vcMatrizData = (object[]) Data;
            else
            {   
                vcMatrizData = new object[1];
                vcMatrizData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, vcMatrizData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, vcMatrizData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        private void InicializaServer()
        {
            Set_Appserver(g_endpointName, g_address);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }

        public AppServerComBridge()
        {

        }

        public void Set_Appserver(string endpointName, string address)
        {
            g_endpointName = endpointName;
            g_address = address;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IAppServerWcf>(endpointName, address).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] myArr = (object[])p_data_in;
                object[] pDataOut;
                int result = com.ProgramLogin(myArr, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return result;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;

            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;

            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }


        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] myArr;
            if (pDataIN is System.DBNull)
            {
                myArr = new object[1];
                myArr[0] = "";
            }
            else
            {
                myArr = (object[])pDataIN;
            }
            try
            {
                object[] pDataOut;
                int result = com.Generic(myArr, out pDataOut);
                pDataOUT = pDataOut;
                return result;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  "  + ex.Message);
            }
        }

        public void ActualizarSalidas( string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] myArr = (object[]) pArrPrograma;
                object[] pDataOut;
                com.BuscarPathProgramaArreglo(myArr, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] myArr = (object[]) pDataIN;
                return com.GenerarRMT(myArr);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] myArr = (object[]) pDataIN;
                com.AsignaEmpresa(myArr);
            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new System.Runtime.InteropServices.COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            DateTime inicio = DateTime.Now;
            try
            {
                object[] myArr = (object[])pDataIN;
                object[] pDataOut;
                int result = com.EjecutarSQL(myArr, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;

            }
            catch (FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] myArr = (object[])pDataIN;
                object[] pDataOut;
                int result = com.EjecutarSQL(myArr, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;
            }
            catch (TimeoutException te)
            {
                if (DateTime.Now - inicio >= ((IContextChannel)com).OperationTimeout)
                    throw new System.Runtime.InteropServices.COMException(te.GetType().FullName + "  " + Message);
                InicializaServer();
                object[] myArr = (object[])pDataIN;
                object[] pDataOut;
                int result = com.EjecutarSQL(myArr, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }

        #endregion
    }
}

namespace AppServerBridge.ServiceReference
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IPriveVioWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
    public interface IAppServerWcf
    {
        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IPriveVioWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/AS_GetRecords", ReplyAction = "http://kactus/IPriveVioWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/AS_DataRequest", ReplyAction = "http://kactus/IPriveVioWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IPriveVioWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/AS_GetParams", ReplyAction = "http://kactus/IPriveVioWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/AS_RowRequest", ReplyAction = "http://kactus/IPriveVioWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/AS_Execute", ReplyAction = "http://kactus/IPriveVioWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/ProgramLogin", ReplyAction = "http://kactus/IPriveVioWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/Generic", ReplyAction = "http://kactus/IPriveVioWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IPriveVioWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/ActualizarSalidas", ReplyAction = "http://kactus/IPriveVioWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IPriveVioWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/GenerarRMT", ReplyAction = "http://kactus/IPriveVioWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/AsignaEmpresa", ReplyAction = "http://kactus/IPriveVioWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IPriveVioWCF/EjecutarSQL", ReplyAction = "http://kactus/IPriveVioWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
