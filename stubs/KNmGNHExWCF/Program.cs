// Stand-in for the Kactus application server, which can't be had here: serves the real contract
// IKNmGNHExWCF from Reference.cs on localhost, with one in-memory store shared by all sessions.
namespace KNmGNHExWCF
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KNmGNHExBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Server : IKNmGNHExWCF
    {
        //Registros y parametros por (empresa, proveedor)
        static readonly Dictionary<Tuple<string, string>, List<byte[]>> records = new Dictionary<Tuple<string, string>, List<byte[]>>();
        static readonly Dictionary<Tuple<string, string>, object> parameters = new Dictionary<Tuple<string, string>, object>();

        string user;
        string company = "";

        public static void Main(string[] args)
        {
            var host = Host(args.Length > 0 ? int.Parse(args[0]) : 8523);
            host.Open();
            Console.WriteLine("KNmGNHExWCF listening on " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Host(int port)
        {
            var host = new ServiceHost(typeof(Server));
            host.AddServiceEndpoint(typeof(IKNmGNHExWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/KNmGNHExWCF");
            return host;
        }

        void CheckLogin()
        {
            if (user == null)
                throw new FaultException("The session has not logged in");
        }

        Tuple<string, string> Key(string provider)
        {
            CheckLogin();
            return Tuple.Create(company, provider);
        }

        static void Require(string value, string what)
        {
            if (string.IsNullOrEmpty(value))
                throw new FaultException(what + " is empty");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            var key = Key(ProviderName);
            lock (records)
            {
                if (!records.ContainsKey(key))
                    records[key] = new List<byte[]>();
                records[key].Add((byte[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var key = Key(ProviderName);
            lock (records)
            {
                var list = records.ContainsKey(key) ? records[key] : new List<byte[]>();
                var taken = list.Take(Count < 0 ? list.Count : Count).ToList();
                RecsOut = taken.Count;
                return taken.SelectMany(r => r).ToArray();
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            lock (records)
                return string.Join(";", records.Keys.Where(k => k.Item1 == company).Select(k => k.Item2));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            var key = Key(ProviderName);
            lock (records)
                return parameters.ContainsKey(key) ? parameters[key] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            var key = Key(ProviderName);
            Require(CommandText, "CommandText");
            lock (records)
                parameters[key] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = null;
            pStError = "";
            if (name == "")
            {
                pStError = "Usuario no valido";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Require(pStCodProg, "pStCodProg");
            Console.WriteLine("ActualizarSalidas " + pStCodProg + " " + user);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            Console.WriteLine("GenerarRMT " + string.Join(" ", pDataIN));
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            pDataOUT = null;
            pStError = "";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Sentencia vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }
    }
}
