/*
 * COM-visible contract, with a fixed GUID, for the custom operations that KNmIfacs forwards to the
 * WCF service. Set_Appserver must be called before any other member, because it builds the channel
 * that every other call uses.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmIfacsBD
{
    /// <summary>
    /// Interface IKNmIfacs.
    /// </summary>

    [ComVisible(true)]
    [Guid("1A384C36-2C1A-4FE9-8967-240D16C91441")]
    public interface IKNmIfacs
    {
        void Set_Appserver(String valueA, String valueB);

        /// <summary>
        /// Returns the service's status code, where zero means success; InicializaServer treats any
        /// other value as a failed login.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        /// <summary>
        /// A DBNull argument is accepted and sent to the service as a one-element array holding an
        /// empty string.
        /// </summary>
        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(String pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, string pStCodUsua, out Object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int Procesar(object pDataIn, out object pDataOut, out String pStError);

    }
}
