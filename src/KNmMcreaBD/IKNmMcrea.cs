/*
 * COM-visible contract for the session and utility calls of the KNmMcrea class: setting the
 * service endpoint, logging in, and forwarding generic, SQL and lookup requests, with array
 * arguments typed as plain object so COM variants can pass through.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmMcreaBD
{
    [Guid("DD36A3EB-970D-428E-98F8-8E4381524327")]
   [ComVisible(true)]
    public interface IKNmMcrea
    {
        void Set_Appserver(String host, String port);
        #region "Funciones Basicas"

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);


        #endregion

    }
}
