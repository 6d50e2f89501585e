/*
 * Declares the COM contract that KFdPrivonix implements. It covers choosing the server endpoint,
 * logging in and forwarding requests. The fixed Guid keeps the interface identity the same for COM
 * clients across registrations.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.ServiceModel.Description;

namespace KFdPrivonixBD
{
    [ComVisible(true)]
    [Guid("979ACC72-1F34-4645-9182-11D39F34226C")]
    public interface IKFdPrivonix
    {
        void Set_Appserver(string host, string port);

        /// <summary>
        /// The implementation treats a return of 1 as a failed login, with the reason in
        /// p_txtError.
        /// </summary>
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
