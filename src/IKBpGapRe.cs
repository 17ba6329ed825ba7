/*
 * Declares the contract COM clients use to reach the service, under a fixed GUID that COM takes as
 * the interface identity. Arrays are typed as object so COM variants pass through, and results
 * come back through out parameters or an int code.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpGapReBD
{
    [ComVisible(true)]
    [Guid("E32D8904-5C85-4226-95C9-7B44AB5B03BE")]
    public interface IKBpGapRe
    {
        void Set_Appserver(string address, string serviceName);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
