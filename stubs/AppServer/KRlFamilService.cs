// Stand-in for the application server, whose database and business logic can't be had here. It serves
// IKRlFamilWCF on 127.0.0.1 and answers each call from what the call was sent; it holds no data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KRlFamilBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KRlFamilService : IKRlFamilWCF
    {
        private static string[] providers = new string[0];
        /// <summary>What the last call that returns nothing was sent.</summary>
        public static object[] LastReceived;
        private string user;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Start(port, args.Skip(1).ToArray());
            Console.WriteLine("AppServer stand-in listening on net.tcp://127.0.0.1:" + port + "/IKRlFamilWCF, providers: " + string.Join(", ", providers));
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port, params string[] providerNames)
        {
            providers = providerNames;
            var host = new ServiceHost(typeof(KRlFamilService));
            var endpoint = host.AddServiceEndpoint(typeof(IKRlFamilWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + port + "/IKRlFamilWCF");
            KnownTypesBehavior.ApplyTo(endpoint);
            host.Open();
            return host;
        }

        private void LoggedIn()
        {
            if (user == null)
                throw new FaultException("This session has not logged in");
        }

        private void Served(string providerName)
        {
            LoggedIn();
            if (!providers.Contains(providerName))
                throw new FaultException("Provider not served: " + providerName);
        }

        /// <summary>The values sent, in order, with the elements of an array argument in its place.</summary>
        private static object[] Values(params object[] sent)
        {
            var values = new List<object>();
            foreach (var value in sent)
            {
                if (value is object[])
                    values.AddRange((object[])value);
                else
                    values.Add(value);
            }
            return values.ToArray();
        }

        private static void Keep(string call, object[] values)
        {
            LastReceived = values;
            Console.WriteLine(call + ": " + string.Join(", ", values));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN == null || pDataIN.Length == 0 ? null : pDataIN[0] as string;
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = null;
                pStError = "User missing: the first value of the login is the user";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user, DateTime.Now };
            pStError = "";
            return 0;
        }

        /// <summary>The names, comma-separated: the operation has no known types, so an array can't be sent.</summary>
        public object AS_GetProviderNames()
        {
            LoggedIn();
            return string.Join(",", providers);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Served(ProviderName);
            var values = Values(ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = values.Length;
            return values;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Served(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Served(ProviderName);
            return Values(ProviderName, Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Served(ProviderName);
            return Values(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Served(ProviderName);
            return Values(ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Served(ProviderName);
            Params = Values(ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = Values((object)pDataIN);
            return pDataOUT.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            Keep("ActualizarSalidas", Values(pStCodProg));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = Values(pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            return Values((object)pDataIN).Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            Keep("AsignaEmpresa", Values((object)pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = Values((object)pDataIN);
            pStError = "";
            return pDataOUT.Length;
        }

        public int DiviPol(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            LoggedIn();
            pDataOut = Values((object)pDataIn);
            pStError = "";
            return pDataOut.Length;
        }
    }
}
