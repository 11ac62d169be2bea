/*
 * Defines the COM-visible contract, under a fixed interface GUID, for the server calls that
 * KNmDispr passes on to the remote service. Set_Appserver must run first, because every other
 * member uses the channel it creates.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmDisprBD
{
    [Guid("788105CA-BD14-4B8C-8F99-A02830C2C847"), ComVisible(true)]
    public interface IKNmDispr
    {
        void Set_Appserver(string host, string port);
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        Int32 GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
