/*
 * Tests AppServerProxy end to end against the AppServerWcf host, which each test opens on a free
 * loopback port in the constructor and aborts in Dispose. The host runs in this process, so its
 * printed call lines land in g_log, and tests that check a call reached the server search that
 * text. Conectar, Guardar and Leer give a logged-in proxy, store rows under a provider and read
 * all of a provider's rows back. The server keeps rows and params in static dictionaries that
 * outlive each host, so every test uses its own provider name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace AppServerClient.Tests
{
    public class AppServerProxyTests : IDisposable
    {
        /// <summary>
        /// Static and shared by every test, so it piles up output from all of them; assertions look
        /// for a line with Contains rather than comparing the whole text.
        /// </summary>
        static readonly StringWriter g_log = new StringWriter();
        readonly int g_port;
        ServiceHost g_host;

        public AppServerProxyTests()
        {
            Console.SetOut(g_log);
            // Port 0 lets the OS pick a free port. The listener is stopped at once so the host can
            // bind that same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            g_port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            g_host = AppServerWcf.Abrir(g_port);
        }

        public void Dispose()
        {
            // Abort ends the host without waiting for open sessions, which also cuts the channels
            // of proxies still connected.
            g_host.Abort();
        }

        /// <summary>
        /// The login result is ignored, so a refused user still yields a proxy; the reconnect test
        /// builds one this way with an empty user.
        /// </summary>
        AppServerProxy Conectar(string usuario)
        {
            AppServerProxy proxy = new AppServerProxy();
            // The service name matches the path that AppServerWcf.Abrir puts in its address.
            proxy.Set_Appserver("127.0.0.1:" + g_port, "KGnDtdtlWCF");
            object data;
            string error;
            proxy.ProgramLogin(new object[] { usuario, "clave" }, out data, out error);
            return proxy;
        }

        /// <summary>
        /// Each element of rows is one row of the delta; the server appends them in order to the
        /// provider's list and creates the list on first use.
        /// </summary>
        void Guardar(AppServerProxy proxy, string provider, params object[] rows)
        {
            int errorCount;
            object ownerData = null;
            proxy.AS_ApplyUpdates(provider, rows, -1, out errorCount, ref ownerData);
        }

        /// <summary>
        /// Count -1 reads every row, because the server turns a negative Count into int.MaxValue
        /// for Take.
        /// </summary>
        object[] Leer(AppServerProxy proxy, string provider)
        {
            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            return (object[])proxy.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parameters, ref ownerData);
        }

        [Fact]
        public void ProgramLogin_hands_back_the_login_data_and_refuses_an_empty_user()
        {
            AppServerProxy proxy = new AppServerProxy();
            proxy.Set_Appserver("127.0.0.1:" + g_port, "KGnDtdtlWCF");
            object data;
            string error;
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "usuario", "clave" }, out data, out error));
            Assert.Equal(new object[] { "usuario", "clave" }, data);
            // An empty first item is the server's only refusal case: it answers 1 and the error
            // text.
            Assert.Equal(1, proxy.ProgramLogin(new object[] { "", "clave" }, out data, out error));
            Assert.Equal("El usuario es obligatorio", error);
        }

        [Fact]
        public void AS_GetProviderNames_lists_the_providers_that_hold_rows()
        {
            AppServerProxy proxy = Conectar("usuario");
            Guardar(proxy, "Nombres", new object[] { 1, "uno" }, new object[] { 2, "dos" });
            // Split on commas because the server joins every provider name with ","; Contains
            // because names from other tests are there too.
            Assert.Contains("Nombres", ((string)proxy.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetRecords_with_DBNull_params_answers_Count_rows()
        {
            AppServerProxy proxy = Conectar("usuario");
            Guardar(proxy, "Registros", new object[] { 1, "uno" }, new object[] { 2, "dos" }, new object[] { 3, "tres" });
            int recsOut;
            object parameters = DBNull.Value, ownerData = null;
            // Three rows are stored and Count is 2, so Take(2) yields the first two and RecsOut is
            // 2.
            object records = proxy.AS_GetRecords("Registros", 2, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(2, recsOut);
            Assert.Equal(new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, records);
        }

        [Fact]
        public void AS_ApplyUpdates_answers_DBNull_for_a_null_answer()
        {
            AppServerProxy proxy = Conectar("usuario");
            int errorCount;
            object ownerData = null;
            // The server returns null here, and the test expects the proxy to hand back
            // DBNull.Value in its place.
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("Cambios", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal(2, Leer(proxy, "Cambios").Length);
        }

        [Fact]
        public void AS_DataRequest_sends_the_data_and_an_empty_item_for_DBNull()
        {
            AppServerProxy proxy = Conectar("usuario");
            Assert.Equal(new object[] { "a", 2 }, proxy.AS_DataRequest("Datos", new object[] { "a", 2 }));
            // The server echoes what it gets, so this checks that DBNull is sent as a one-item
            // array holding "".
            Assert.Equal(new object[] { "" }, proxy.AS_DataRequest("Datos", DBNull.Value));
        }

        [Fact]
        public void AS_GetParams_answers_the_params_of_the_last_AS_Execute()
        {
            AppServerProxy proxy = Conectar("usuario");
            object parameters = new object[] { "p1", 1 }, ownerData = null;
            proxy.AS_Execute("Parametros", "UPDATE t", ref parameters, ref ownerData);
            // AS_Execute stores Params under the provider name and AS_GetParams reads them back; a
            // provider never executed gives null.
            Assert.Equal(new object[] { "p1", 1 }, proxy.AS_GetParams("Parametros", ref ownerData));
        }

        [Fact]
        public void AS_RowRequest_answers_the_row()
        {
            AppServerProxy proxy = Conectar("usuario");
            object ownerData = null;
            Assert.Equal(new object[] { 7, "siete" }, proxy.AS_RowRequest("Filas", new object[] { 7, "siete" }, 1, ref ownerData));
        }

        [Fact]
        public void AS_Execute_runs_the_command_on_the_server()
        {
            AppServerProxy proxy = Conectar("usuario");
            object parameters = new object[] { "p1", 1 }, ownerData = null;
            proxy.AS_Execute("Ejecutar", "DELETE t", ref parameters, ref ownerData);
            // The server prints arrays in brackets and a null OwnerData as an empty string, hence
            // the trailing ", )".
            Assert.Contains("AS_Execute(Ejecutar, DELETE t, [p1, 1], )", g_log.ToString());
        }

        [Fact]
        public void Generic_hands_the_data_back_and_an_empty_item_for_DBNull()
        {
            AppServerProxy proxy = Conectar("usuario");
            object data;
            // The server answers the item count: 2 here, and 1 below for the [""] that DBNull
            // becomes.
            Assert.Equal(2, proxy.Generic(new object[] { "a", 2 }, out data));
            Assert.Equal(new object[] { "a", 2 }, data);
            Assert.Equal(1, proxy.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, data);
        }

        [Fact]
        public void BuscarFechaServidor_answers_the_server_clock()
        {
            AppServerProxy proxy = Conectar("usuario");
            // Server and test share the machine's clock, so a minute either side allows only for
            // the time the call takes.
            Assert.InRange(proxy.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_server()
        {
            Conectar("usuario").ActualizarSalidas("PRG01");
            Assert.Contains("ActualizarSalidas(PRG01)", g_log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_answers_the_paths()
        {
            AppServerProxy proxy = Conectar("usuario");
            object data;
            proxy.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "", "A", "usuario", out data);
            Assert.Equal(new object[] { "PRG01", "PRG02" }, data);
        }

        [Fact]
        public void GenerarRMT_answers_the_server_result()
        {
            // The server answers the length of the array: three items give 3.
            Assert.Equal(3, Conectar("usuario").GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_reaches_the_server()
        {
            Conectar("usuario").AsignaEmpresa(new object[] { "EMP01", 1 });
            Assert.Contains("AsignaEmpresa([EMP01, 1])", g_log.ToString());
        }

        [Fact]
        public void EjecutarSQL_answers_the_data_or_the_error_text()
        {
            AppServerProxy proxy = Conectar("usuario");
            object data;
            string error;
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1", 1 }, out data, out error));
            Assert.Equal(new object[] { "SELECT 1", 1 }, data);
            // An empty SQL text is refused with 1 and the error, like an empty user at login.
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "", 1 }, out data, out error));
            Assert.Equal("La sentencia SQL es obligatoria", error);
        }

        [Fact]
        public void A_dropped_session_logs_in_again_and_retries()
        {
            AppServerProxy proxy = Conectar("usuario");
            AppServerProxy refused = Conectar("");
            Guardar(proxy, "Reconexion", new object[] { 1, "uno" }, new object[] { 2, "dos" });
            // Aborting and reopening the host on the same port drops both sessions, while the
            // stored rows survive in the server's static dictionary.
            g_host.Abort();
            g_host = AppServerWcf.Abrir(g_port);
            // The logged-in proxy is expected to log in again and read both rows.
            Assert.Equal(2, Leer(proxy, "Reconexion").Length);
            // The refused proxy's second login fails too, and the server's error text is expected
            // as the COMException message.
            COMException ex = Assert.Throws<COMException>(() => Leer(refused, "Reconexion"));
            Assert.Equal("El usuario es obligatorio", ex.Message);
        }

        [Fact]
        public void A_server_fault_comes_back_as_COMException()
        {
            // The server throws a FaultException naming the provider when it has no rows.
            COMException ex = Assert.Throws<COMException>(() => Leer(Conectar("usuario"), "SinRegistros"));
            Assert.Contains("SinRegistros", ex.Message);
        }

        [Fact]
        public void Dispose_closes_the_channel_and_aborts_a_dropped_one()
        {
            AppServerProxy proxy = Conectar("usuario");
            proxy.Dispose();
            // A call after Dispose must fail as a COMException.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
            AppServerProxy dropped = Conectar("usuario");
            g_host.Abort();
            // Disposing a proxy whose channel the aborted host dropped must not throw.
            dropped.Dispose();
        }
    }
}
