// Stand-in for the Kactus application server (not available here): hosts the contract IKNmMcreaWCF
// over net.tcp, one instance per session, and computes every answer from the call and the session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmMcreaBD.ServiceReference;

namespace AppServer
{
    public class KactusHost : ServiceHost
    {
        public int IdleSeconds;
        public Dictionary<string, byte[]> Providers = new Dictionary<string, byte[]>();

        public KactusHost() : base(typeof(KactusServer)) { }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KactusServer : IKNmMcreaWCF
    {
        string user;
        string company;
        DateTime lastCall = DateTime.Now;

        public static KactusHost Start(int port, int idleSeconds)
        {
            KactusHost host = new KactusHost();
            host.IdleSeconds = idleSeconds;
            host.Providers["dspEmpresas"] = Encoding.UTF8.GetBytes("01;Empresa uno\n02;Empresa dos");
            host.AddServiceEndpoint(typeof(IKNmMcreaWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmMcreaWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 600);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + args[0] + "/IKNmMcreaWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        // Cada llamada pasa por aqui: una sesion inactiva se cierra, como en el servidor real.
        KactusHost Host()
        {
            KactusHost host = (KactusHost)OperationContext.Current.Host;
            if ((DateTime.Now - lastCall).TotalSeconds > host.IdleSeconds)
            {
                OperationContext.Current.Channel.Abort();
                throw new FaultException("Sesion cerrada por inactividad");
            }
            lastCall = DateTime.Now;
            return host;
        }

        byte[] Packet(string ProviderName)
        {
            Dictionary<string, byte[]> providers = Host().Providers;
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                {
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                }
                return providers[ProviderName];
            }
        }

        static int Records(byte[] packet)
        {
            return Encoding.UTF8.GetString(packet).Split('\n').Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Dictionary<string, byte[]> providers = Host().Providers;
            lock (providers)
            {
                providers[ProviderName] = (byte[])Delta;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            byte[] packet = Packet(ProviderName);
            RecsOut = Records(packet);
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Packet(ProviderName);
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Dictionary<string, byte[]> providers = Host().Providers;
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return ProviderName + ":" + Records(Packet(ProviderName));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Packet(ProviderName);
            return ProviderName + ":" + Row + ":" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Packet(ProviderName);
            Params = ProviderName + ":" + CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Host();
            string usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            if (usuario == "")
            {
                pStError = "Usuario no valido";
                return 1;
            }
            user = usuario;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Host();
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Host();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Host();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Host();
            pDataOUT = pArrPrograma.Select(p => (object)(pStParams + "/" + pStTipUsua + "/" + pStCodUsua + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Host();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Host();
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Host();
            string sql = Convert.ToString(pDataIN[0]).Trim();
            pDataOUT = null;
            pStError = "";
            if (sql == "")
            {
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = sql.Split(';').Select(s => (object)s.Trim()).Where(s => (string)s != "").ToArray();
            return 0;
        }
    }
}
