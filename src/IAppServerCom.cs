/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients reach the
 * session setup, login and service operations that KGnHhada forwards to the WCF service.
 */
using System;
using System.Runtime.InteropServices;
namespace KGnHhadaBD
{
    [ComVisible(true)]
    [Guid("5385A238-AE66-462E-8494-159BB3D13F02")]

    public interface IAppServerCom
    {
        /// <summary>
        /// Must run first, because it builds the channel that every other member calls through.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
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
