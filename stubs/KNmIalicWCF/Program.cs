// Stand-in for the application server, which can't be had here: it hosts IDataService over net.tcp
// on localhost, keeps for each session its login, its company and an in-memory table of rows per
// provider name, and computes every answer from what it is sent and what it holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmIalicBD.ServiceReference;

namespace KNmIalicWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class DataService : IDataService
    {
        private string user;
        private string company;
        private Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("KNmIalicWCF listening at " + host.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(DataService), new Uri("net.tcp://localhost:" + port + "/KNmIalicWCF"));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IDataService), new NetTcpBinding(SecurityMode.None), ""));
            host.Open();
            return host;
        }

        private void CheckLogin()
        {
            if (this.user == null)
            {
                throw new FaultException("No login in this session");
            }
        }

        private List<object> Rows(string ProviderName)
        {
            this.CheckLogin();
            List<object> rows;
            if (!this.providers.TryGetValue(ProviderName, out rows))
            {
                throw new FaultException("Unknown provider " + ProviderName);
            }
            return rows;
        }

        private object[] Answer(object[] sent)
        {
            this.CheckLogin();
            return new object[] { this.user, this.company }.Concat(sent).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.CheckLogin();
            if (!this.providers.ContainsKey(ProviderName))
            {
                this.providers[ProviderName] = new List<object>();
            }
            object[] delta = Delta as object[];
            this.providers[ProviderName].AddRange(delta ?? new object[] { Delta });
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<object> rows = this.Rows(ProviderName);
            object[] records = (Count == -1 ? rows : rows.Take(Count)).ToArray();
            RecsOut = records.Length;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Rows(ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            this.CheckLogin();
            return string.Join(",", this.providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return this.Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return this.Rows(ProviderName).Where(row => Equals(row, Row)).ToArray();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            List<object> rows = this.Rows(ProviderName);
            if (CommandText == "DELETE")
            {
                rows.Clear();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (login == "")
            {
                pDataOUT = new object[0];
                pStError = "User is empty";
                return 1;
            }
            this.user = login;
            pDataOUT = new object[] { login };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = this.Answer(pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.CheckLogin();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = this.Answer(pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.CheckLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.CheckLogin();
            this.company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = this.Answer(pDataIN);
            pStError = "";
            return pDataIN.Length;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return this.EjecutarSQL(pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return this.EjecutarSQL(pDataIn, out pDataOut, out pStError);
        }
    }
}
