/*
 * Plain data holder describing license denials: a user and host, an application name, first and
 * last denial times, a count of denials, and a further timestamp.
 */
using System;
using Microsoft.Win32;
using System.Data.OleDb;
using ZalbeTor.localhostSPLMClient;
using System.ServiceModel;

namespace RalnoLin.App_Code
{
    public class Testing
    {
        public string UserName { get; set; }
        public string HostName { get; set; }
        public string AppName { get; set; }
        public DateTime FirstDenial { get; set; }
        public DateTime LastDenial { get; set; }
        public DateTime OUT { get; set; }
        public int Denials { get; set; }
    }
}
