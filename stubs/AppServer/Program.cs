// Stand-in for the Kactus application server, which can't be had: hosts IAppServerWcf on
// net.tcp://127.0.0.1:PORT/KGnDtdtlWCF (PORT: first argument), prints each call it gets and
// answers from what it is given. Rows and params live in memory while it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using AppServerClient.ServiceReference;
using KactusDiscovery;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerWcf : IAppServerWcf
    {
        static readonly Dictionary<string, List<object>> g_rows = new Dictionary<string, List<object>>();
        static readonly Dictionary<string, object> g_params = new Dictionary<string, object>();

        #region Servidor
        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int port)
        {
            string address = "net.tcp://127.0.0.1:" + port + "/KGnDtdtlWCF";
            ServiceHost host = new ServiceHost(typeof(AppServerWcf));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), address);
            KnownTypesSerializerBehavior.Aplicar(endpoint);
            host.Open();
            Console.WriteLine("AppServer en " + address);
            return host;
        }

        static void Log(string call, params object[] args)
        {
            Console.WriteLine(call + "(" + string.Join(", ", args.Select(Texto)) + ")");
        }

        static string Texto(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items.Select(Texto)) + "]";
        }

        #endregion
        #region Métodos para el ServidorDatosMT

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (g_rows)
            {
                if (!g_rows.ContainsKey(ProviderName))
                {
                    g_rows[ProviderName] = new List<object>();
                }
                g_rows[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (g_rows)
            {
                if (!g_rows.ContainsKey(ProviderName))
                {
                    throw new FaultException("El proveedor " + ProviderName + " no tiene registros");
                }
                object[] records = g_rows[ProviderName].Take(Count < 0 ? int.MaxValue : Count).ToArray();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (g_rows)
            {
                return string.Join(",", g_rows.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            lock (g_params)
            {
                object value;
                g_params.TryGetValue(ProviderName, out value);
                return value;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (g_params)
            {
                g_params[ProviderName] = Params;
            }
        }

        #endregion
        #region ProgramLogin y demás - ServidorDatosMT

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "El usuario es obligatorio";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            pDataOUT = null;
            pStError = "";
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "La sentencia SQL es obligatoria";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }
        #endregion
    }
}
