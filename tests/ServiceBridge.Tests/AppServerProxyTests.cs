using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServerStub;
using ServiceBridge;
using Xunit;

namespace ServiceBridge.Tests
{
    /// <summary>
    /// Each test uses AppServerProxy as a caller does, against the stand-in started on a free
    /// loopback port.
    /// </summary>
    public class AppServerProxyTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly AppServerProxy proxy = new AppServerProxy();
        private object dataOut;
        private string error;
        private object ownerData;
        /// <summary>
        /// Receives ErrorCount from Apply and RecsOut from GetRecords, so a check on count reads
        /// whichever of them ran last.
        /// </summary>
        private int count;

        public AppServerProxyTests()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped at once so the
            // host can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Program.Start(port);
            proxy.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        private void Login()
        {
            Assert.Equal(0, proxy.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        private void Restart()
        {
            host.Abort();
            host = Program.Start(port);
        }

        private void Apply(string provider, string rows)
        {
            Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates(provider, Encoding.UTF8.GetBytes(rows), 0, out count, ref ownerData));
        }

        private string GetRecords(string provider, int wanted, object parameters)
        {
            var packet = (byte[])proxy.AS_GetRecords(provider, wanted, out count, 0, null, ref parameters, ref ownerData);
            Assert.Equal("", parameters);
            return Encoding.UTF8.GetString(packet);
        }

        // What the stand-in logs while the action runs.
        private static string Logged(Action action)
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(console);
            }
            return log.ToString();
        }

        // Makes the proxy's current channel give up on a call after half a second.
        private void ShortenTimeout()
        {
            // The timeout applies only to the channel object the proxy holds at this moment.
            object com = typeof(AppServerProxy).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy);
            ((IContextChannel)com).OperationTimeout = TimeSpan.FromMilliseconds(500);
        }

        [Fact]
        public void ProgramLogin_ReturnsUserAndSession_OrTheError()
        {
            Login();
            var data = (object[])dataOut;
            Assert.Equal("ana", data[0]);
            Assert.IsType<int>(data[1]);

            Assert.Equal(1, proxy.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Falta el usuario", error);
            // The first parameter takes an object, so a bare string compiles; the test expects the
            // proxy to refuse it with COMException.
            Assert.Throws<COMException>(() => proxy.ProgramLogin("ana", out dataOut, out error));
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServerDate()
        {
            DateTime before = DateTime.Now;
            Assert.InRange(proxy.BuscarFechaServidor(), before, DateTime.Now);
        }

        [Fact]
        public void Records_AreAppliedAndReadBack()
        {
            Login();
            // Each test uses its own provider name because the static providers outlive the test's
            // host.
            Apply("registros", "a\nb\nc");
            Assert.Equal(0, count);
            // A Count of 2 takes the first two rows and sets RecsOut to 2, while -1 returns all
            // three.
            Assert.Equal("a\nb", GetRecords("registros", 2, 5));
            Assert.Equal(2, count);
            Assert.Equal("a\nb\nc", GetRecords("registros", -1, DBNull.Value));
            Assert.Equal(3, count);
        }

        [Fact]
        public void ProviderCalls_AnswerFromTheProvider()
        {
            Login();
            Apply("proveedor", "x\ny\nx");
            Assert.Contains("proveedor", ((string)proxy.AS_GetProviderNames()).Split(','));
            Assert.Equal(3, proxy.AS_GetParams("proveedor", ref ownerData));
            Assert.Equal("y", Encoding.UTF8.GetString((byte[])proxy.AS_RowRequest("proveedor", 1, 0, ref ownerData)));
            Assert.Equal("1,2", proxy.AS_DataRequest("proveedor", new object[] { 1, 2 }));
            Assert.Equal("", proxy.AS_DataRequest("proveedor", DBNull.Value));

            object parameters = null;
            proxy.AS_Execute("proveedor", "x", ref parameters, ref ownerData);
            // AS_Execute removes every row equal to the command text, so both x rows go and Params
            // becomes 2.
            Assert.Equal(2, parameters);
        }

        [Fact]
        public void OtherCalls_AreForwarded()
        {
            Login();
            Assert.Equal(2, proxy.Generic(new object[] { "a", 1 }, out dataOut));
            // Generic reverses the array and returns its length; for DBNull.Value the test expects
            // one empty string.
            Assert.Equal(new object[] { 1, "a" }, dataOut);
            Assert.Equal(1, proxy.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
            Assert.Equal(3, proxy.GenerarRMT(new object[] { "a", "b", "c" }));

            proxy.BuscarPathProgramaArreglo(new object[] { "nomina" }, "-p", "A", "ana", out dataOut);
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            Assert.Equal(new object[] { Path.Combine(folder, "nomina.exe") + " -p" }, dataOut);

            proxy.AsignaEmpresa(new object[] { "E01" });
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "E01", "SELECT 1" }, dataOut);
            Assert.Equal(1, proxy.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("La sentencia SQL está vacía", error);

            Assert.Contains("ana salió de nomina", Logged(() => proxy.ActualizarSalidas("nomina")));
        }

        [Fact]
        public void ServiceFaults_ReachTheCallerWithTheirText()
        {
            COMException beforeLogin = Assert.Throws<COMException>(() => proxy.AS_GetProviderNames());
            Assert.Contains("no ha iniciado sesión", beforeLogin.Message);

            Login();
            COMException unknown = Assert.Throws<COMException>(() => GetRecords("ninguno", -1, 0));
            Assert.Equal("Proveedor desconocido: ninguno", unknown.Message);
        }

        [Fact]
        public void AfterARestart_RetryingCallsLogInAgain_OthersThrow()
        {
            Login();
            Apply("reconexion", "r1");
            proxy.AsignaEmpresa(new object[] { "E01" });

            Restart();
            // The old session died with the host, yet the read is expected to succeed, and it
            // finds r1 because rows survive the restart.
            Assert.Equal("r1", GetRecords("reconexion", -1, 0));

            // Under Mono the first call after a restart times out: EjecutarSQL logs in again but
            // does not send the statement a second time.
            Restart();
            Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(0, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            // A new session: the company given to the old one is gone.
            Assert.Equal(new object[] { null, "SELECT 1" }, dataOut);

            // A write that times out after the server has done it is not sent again.
            AppServerService.ReplyDelay = TimeSpan.FromSeconds(2);
            try
            {
                ShortenTimeout();
                Assert.Throws<COMException>(() => Apply("reconexion", "r2"));
                ShortenTimeout();
                string log = Logged(() => Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "UPDATE t" }, out dataOut, out error)));
                Assert.Single(log.Split('\n'), line => line.Contains("EjecutarSQL(UPDATE t)"));
            }
            finally
            {
                // ReplyDelay is static and would slow every later test in the process if left set.
                AppServerService.ReplyDelay = TimeSpan.Zero;
            }
            Assert.Equal("r1\nr2", GetRecords("reconexion", -1, 0));

            Restart();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            Login();
            proxy.Dispose();
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }
    }
}
