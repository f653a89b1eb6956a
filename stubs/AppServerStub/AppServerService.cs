// Stand-in application server: answers each call of IAppServerService from its input and from
// state kept in memory. It has no database and runs no SQL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using ServiceBridge.ServiceReference;

namespace AppServerStub
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        // Providers are shared by all sessions: named lists of text rows.
        private static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        private static int sessions;
        // Set by the tests: how long AS_ApplyUpdates and EjecutarSQL wait after their work is done.
        public static TimeSpan ReplyDelay = TimeSpan.Zero;

        private readonly int session = Interlocked.Increment(ref sessions);
        private string user;
        private object company;

        private void Log(string operation, params object[] args)
        {
            Console.WriteLine("[sesión " + session + "] " + operation + "(" + string.Join(", ", args) + ")");
        }

        // Logs the call and refuses it while the session has not logged in.
        private void Enter(string operation, params object[] args)
        {
            Log(operation, args);
            if (user == null)
                throw new FaultException("La sesión " + session + " no ha iniciado sesión");
        }

        private static List<string> Provider(string name)
        {
            List<string> rows;
            if (!providers.TryGetValue(name, out rows))
                throw new FaultException("Proveedor desconocido: " + name);
            return rows;
        }

        // A data packet is a UTF-8 byte[], one row a line.
        private static byte[] Packet(IEnumerable<string> rows)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", rows));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Enter("AS_ApplyUpdates", ProviderName);
            string[] rows = Encoding.UTF8.GetString((byte[])Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                    providers[ProviderName] = new List<string>();
                providers[ProviderName].AddRange(rows);
            }
            Thread.Sleep(ReplyDelay);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Enter("AS_GetRecords", ProviderName, Count, CommandText);
            lock (providers)
            {
                List<string> rows = Provider(ProviderName);
                List<string> taken = Count == -1 ? rows : rows.Take(Count).ToList();
                RecsOut = taken.Count;
                return Packet(taken);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Enter("AS_DataRequest", ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Enter("AS_GetProviderNames");
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Enter("AS_GetParams", ProviderName);
            lock (providers)
                return Provider(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Enter("AS_RowRequest", ProviderName, Row);
            lock (providers)
                return Packet(new[] { Provider(ProviderName)[Convert.ToInt32(Row)] });
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Enter("AS_Execute", ProviderName, CommandText);
            lock (providers)
                Params = Provider(ProviderName).RemoveAll(row => row == CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            Log("ProgramLogin", name);
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = new object[0];
                pStError = "Falta el usuario";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user, session };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Enter("Generic", pDataIN);
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Enter("ActualizarSalidas", pStCodProg);
            Console.WriteLine("[sesión " + session + "] " + user + " salió de " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Enter("BuscarPathProgramaArreglo", string.Join(",", pArrPrograma), pStParams, pStTipUsua, pStCodUsua);
            string folder = Path.GetDirectoryName(typeof(AppServerService).Assembly.Location);
            pDataOUT = pArrPrograma.Select(program => (object)(Path.Combine(folder, program + ".exe") + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Enter("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Enter("AsignaEmpresa", pDataIN);
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Enter("EjecutarSQL", pDataIN);
            string statement = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (string.IsNullOrEmpty(statement))
            {
                pDataOUT = new object[0];
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = new object[] { company, statement };
            pStError = "";
            Thread.Sleep(ReplyDelay);
            return 0;
        }
    }
}
