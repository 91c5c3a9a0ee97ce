// Stand-in for the real application server (a whole host program with its database), which is not
// rebuilt here. It hosts IKNmPrvigWCF at net.tcp://localhost:{port}/KNmPrvigWCF, the port from its
// first argument, until its standard input ends. Each answer is built from the call's own arguments,
// and each call it receives is written to the console as one line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmPrvigBD.ServiceReference;
using KactusDiscovery;

namespace AppServer
{
    // Mono passes a plain FaultException's text on only with exception details in faults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmPrvigWCF : IKNmPrvigWCF
    {
        // Per client session: the user it logged in with and the providers it has used.
        string user;
        readonly List<string> providers = new List<string>();

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("KNmPrvigWCF listening on port " + args[0]);
            while (Console.ReadLine() != null) { }
            host.Close();
        }

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(KNmPrvigWCF));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKNmPrvigWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmPrvigWCF"));
            host.Open();
            return host;
        }

        static string Show(object value)
        {
            var array = value as object[];
            return array == null ? Convert.ToString(value) : "[" + string.Join(", ", array.Select(Show)) + "]";
        }

        // Writes the call's line, refuses a session that has not logged in, and notes the provider
        // that an AS_ call names first.
        void Call(string operation, params object[] args)
        {
            Console.WriteLine(operation + " " + Show(args));
            if (user == null) throw new FaultException("Sesión sin ingreso: " + operation + " exige ProgramLogin");
            if (operation.StartsWith("AS_") && args.Length > 0 && !providers.Contains((string)args[0])) providers.Add((string)args[0]);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Show(pDataIN));
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "Usuario vacío: ingreso rechazado";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return new object[] { ProviderName, CommandText, Params };
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            return string.Join(",", providers);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return new object[] { Row, RequestType };
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
