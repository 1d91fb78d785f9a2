/*
 * Defines the COM-visible contract, under a fixed interface GUID, through which COM clients reach
 * KNmIalic. Set_Appserver must come first to open the service channel. The untyped object
 * parameters carry variant arrays, which the implementation casts to object[] before forwarding
 * them to the WCF service.
 */
using System.Runtime.InteropServices;

namespace KNmIalicBD
{
    [ComVisibleAttribute(true)]
    [GuidAttribute("012692DE-B41F-4688-9435-F93E23C0F1C3")]
    public interface IKNmIalic
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }

}
