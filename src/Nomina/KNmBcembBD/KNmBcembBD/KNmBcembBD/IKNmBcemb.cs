/*
 * Declares the COM-visible contract that KNmBcemb implements alongside IAppServer: channel setup
 * through Set_Appserver, login, and forwarding operations that take and return COM variants, which
 * the implementation casts to object arrays before sending them on.
 */
using System;
using Midas;
using System.Runtime.InteropServices;

namespace KNmBcembBD
{
    [Guid("CD24688C-8B4B-48FC-B4F9-D42368DA653B")]
    [ComVisible(true)]
    public interface IKNmBcemb
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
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
