/*
 * Points the proxy at the host and port from the command line and logs in as the given user. It
 * then prints the login result, the server date, every row of the clientes provider after writing
 * two rows there, and the provider names. args must hold all three values.
 */
using System;
using System.Text;
using ServiceBridge;

namespace Example
{
    /// <summary>
    /// Does a COM caller's part: Example.exe host port user.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var proxy = new AppServerProxy();
            proxy.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            int login = proxy.ProgramLogin(new object[] { args[2], "clave" }, out dataOut, out error);
            Console.WriteLine("Login: " + login + " " + string.Join(", ", (object[])dataOut) + " " + error);
            Console.WriteLine("Fecha del servidor: " + proxy.BuscarFechaServidor());

            int errorCount;
            object ownerData = null;
            proxy.AS_ApplyUpdates("clientes", Encoding.UTF8.GetBytes("1;Ana\n2;Luis"), 0, out errorCount, ref ownerData);
            int recsOut;
            object parameters = DBNull.Value;
            // A Count of -1 asks for every row, so recsOut is 2 against a server that had no
            // clientes rows before.
            var packet = (byte[])proxy.AS_GetRecords("clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("Registros (" + recsOut + "):\n" + Encoding.UTF8.GetString(packet));
            Console.WriteLine("Proveedores: " + proxy.AS_GetProviderNames());

            proxy.Dispose();
        }
    }
}
