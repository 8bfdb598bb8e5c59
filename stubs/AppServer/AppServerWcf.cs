// Stand-in for the Kactus application server, which can't be had here: a per-session WCF service
// over net.tcp (security None) that implements the bridge's contract, prints each call that it
// receives and answers from what it receives.
// mono AppServer.exe <address> <user> <password> [provider ...]
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerWcf : IAppServerWcf
    {
        public static string Usuario;
        public static string Clave;
        public static string[] Proveedores;

        static void Main(string[] args)
        {
            Iniciar(args[0], args[1], args[2], args.Skip(3).ToArray());
            Console.WriteLine("Servidor de aplicaciones en " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Iniciar(string direccion, string usuario, string clave, string[] proveedores)
        {
            Usuario = usuario;
            Clave = clave;
            Proveedores = proveedores;
            ServiceHost host = new ServiceHost(typeof(AppServerWcf));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), direccion);
            host.Open();
            return host;
        }

        static string Texto(object valor)
        {
            if (valor == null)
                return "null";
            if (valor is object[])
                return "[" + string.Join(",", ((object[])valor).Select(Texto)) + "]";
            if (valor is byte[])
                return Encoding.UTF8.GetString((byte[])valor);
            return Convert.ToString(valor);
        }

        static void Imprimir(string operacion, params object[] datos)
        {
            Console.WriteLine(operacion + " " + Texto(datos));
        }

        static byte[] Paquete(params object[] datos)
        {
            return Encoding.UTF8.GetBytes(Texto(datos));
        }

        static void Exportado(string ProviderName)
        {
            if (!Proveedores.Contains(ProviderName))
                throw new FaultException("El proveedor " + ProviderName + " no está exportado");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Imprimir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Exportado(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Imprimir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            Exportado(ProviderName);
            RecsOut = Params.Length;
            return Paquete(ProviderName, Count, Options, CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Imprimir("AS_DataRequest", ProviderName, Data);
            Exportado(ProviderName);
            return Paquete(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Imprimir("AS_GetProviderNames");
            return string.Join(",", Proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Imprimir("AS_GetParams", ProviderName, OwnerData);
            Exportado(ProviderName);
            return Paquete(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Imprimir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            Exportado(ProviderName);
            return Paquete(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Imprimir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Exportado(ProviderName);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Imprimir("ProgramLogin", pDataIN);
            pDataOUT = null;
            pStError = "";
            if (Usuario.Equals(pDataIN[0]) && Clave.Equals(pDataIN[1]))
            {
                pDataOUT = new object[] { pDataIN[0] };
                return 0;
            }
            pStError = "Usuario o clave no válidos para " + pDataIN[0];
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Imprimir("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Imprimir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Imprimir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Imprimir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)System.IO.Path.Combine(pStParams, Convert.ToString(programa))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Imprimir("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Imprimir("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Imprimir("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
