/*
 * COM interface for the proxy's server selection, login and custom service calls, separate from
 * the provider operations of IAppServer.
 */
using System.Runtime.InteropServices;

namespace AppServerClient
{
    [ComVisible(true)]
    [Guid("572CDAF0-0EF3-4DF5-B45F-DF16868C6BC2")]
    public interface IAppServerProxy
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel they use.
        /// </summary>
        void Set_Appserver(string servidor, string servicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
