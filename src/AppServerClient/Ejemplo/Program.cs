// Ejemplo: la parte del cliente COM (un programa MIDAS) frente a AppServerProxy.
// Argumentos: servidor (host:puerto), servicio, usuario, clave.
using System;
using AppServerClient;

namespace Ejemplo
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            AppServerProxy proxy = new AppServerProxy();
            try
            {
                // args[0] is host:port and args[1] the service name; fewer than four arguments
                // throws inside the try, so Dispose still runs.
                proxy.Set_Appserver(args[0], args[1]);
                object data;
                string error;
                // A result of 1 means the login was refused, with the reason in error.
                if (proxy.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) == 1)
                {
                    Console.WriteLine("Ingreso rechazado: " + error);
                    return 1;
                }
                int errorCount, recsOut;
                object ownerData = null, parameters = DBNull.Value;
                // Two rows are stored under Clientes, then read back with Count -1, meaning every
                // row.
                proxy.AS_ApplyUpdates("Clientes", new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } }, -1, out errorCount, ref ownerData);
                // The result is cast as an array of rows, each row an object array.
                foreach (object[] row in (object[])proxy.AS_GetRecords("Clientes", -1, out recsOut, 0, "", ref parameters, ref ownerData))
                {
                    Console.WriteLine(string.Join(" ", row));
                }
                Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());
                return 0;
            }
            finally
            {
                // Runs on every path, including the early return after a refused login and any
                // exception.
                proxy.Dispose();
            }
        }
    }
}
