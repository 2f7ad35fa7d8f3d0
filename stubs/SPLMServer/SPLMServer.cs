// Stand-in for the FlexReport server: it is not part of this project. It hosts the two operations that the
// SPLM client calls over WCF (basicHttpBinding), prints each table it receives and answers true.
// Start: mono SPLMServer.exe http://127.0.0.1:8731/SPLMService
using System;
using System.Data;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace SPLMServer
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/")]
    public class clsSPLMDetailsContract
    {
        [DataMember] public DataTable DtbFeatureUsage { get; set; }
        [DataMember] public DataTable DtbLogTable { get; set; }
        [DataMember] public DataTable DtbLogTableTmp { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/")]
    public class clsUserDetailLogContract
    {
        [DataMember] public DataTable DtbLogTable { get; set; }
    }

    [ServiceContract]
    public interface IMyServiceSPLM
    {
        [OperationContract]
        bool bDatabaseUpdation(clsSPLMDetailsContract clsSPLMDetailsContract);

        [OperationContract]
        bool bSaveUserDeniedLogDetails(clsUserDetailLogContract dbcontract);
    }

    public class MyServiceSPLM : IMyServiceSPLM
    {
        public bool bDatabaseUpdation(clsSPLMDetailsContract clsSPLMDetailsContract)
        {
            Print("bDatabaseUpdation", clsSPLMDetailsContract.DtbFeatureUsage, clsSPLMDetailsContract.DtbLogTable);
            return true;
        }

        public bool bSaveUserDeniedLogDetails(clsUserDetailLogContract dbcontract)
        {
            Print("bSaveUserDeniedLogDetails", dbcontract.DtbLogTable);
            return true;
        }

        static void Print(string operation, params DataTable[] tables)
        {
            Console.WriteLine(DateTime.Now + " " + operation);
            foreach (DataTable table in tables)
            {
                Console.WriteLine("  " + table.TableName + ": " + table.Rows.Count + " rows");
                foreach (DataRow row in table.Rows)
                {
                    Console.WriteLine("    " + string.Join(" | ", row.ItemArray));
                }
            }
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: SPLMServer.exe <address, e.g. http://127.0.0.1:8731/SPLMService>");
                Environment.Exit(1);
            }
            ServiceHost host = new ServiceHost(typeof(MyServiceSPLM), new Uri(args[0]));
            host.AddServiceEndpoint(typeof(IMyServiceSPLM), new BasicHttpBinding(), "");
            host.Open();
            Console.WriteLine("SPLM server stand-in listening at " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
