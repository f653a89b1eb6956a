using System;
using System.Runtime.InteropServices;
using Midas;

namespace ServiceBridge
{
    /// <summary>
    /// interfaz dual derivado de IDispatch que expone sólo los miembros no estáticos visibles
    /// de la clase indicada.
    /// </summary>
    [Guid("E14EAB5A-82AF-45CB-A3DD-FE7FB2A83340")]
    [ComVisible(true)]
    public interface IAppServerProxy
    {
        /// <summary>
        /// Must be called first: it creates the channel that every other member uses, and the
        /// values are kept for reconnecting.
        /// </summary>
        void Set_Appserver(String valueA, String valueB);

        /// <summary>
        /// The input passed here is kept and replayed whenever the proxy reconnects.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
                                            string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }

}
