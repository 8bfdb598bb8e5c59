/*
 * Declares the COM-visible operations the bridge offers besides its provider calls; each one runs
 * over the service channel that Set_Appserver opens.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
namespace AppServerBridge
{
    [Guid("C05C2213-0829-4613-AEBE-D73298676B39"),ComVisible(true)]
    public interface IAppServerBridge
    {
        /// <summary>
        /// Call this first: the endpoint name and address it stores are reused to reopen the
        /// channel and log in again after a connection drops.
        /// </summary>
        void Set_Appserver(string endpointName, string address);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
