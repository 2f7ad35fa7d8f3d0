/*
 * Workspace copies the service, its config and the config tool into a fresh temp folder and gives
 * child processes a registry folder inside it, writing values straight into Mono's files. It
 * starts and stops the service under mono-service and deletes everything on Dispose.
 * RecordingServer hosts the service contract on a free loopback port and queues each table or
 * contract it receives, which tests take with Next within a time limit.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using System.Xml.Linq;
using SPLMServer;
using Xunit;

namespace FlexReport.Tests
{
    // A folder of its own for the service and the configuration tool as they are installed: their files,
    // their registry (Mono keeps HKEY_LOCAL_MACHINE in files under MONO_REGISTRY_PATH) and their logs.
    sealed class Workspace : IDisposable
    {
        public const string ClientKey = @"SOFTWARE\FENROTOR World\FENROTOR FlexReport SPLM Client";
        public static readonly string Stubs = FindStubs();
        public readonly string Root = Path.Combine(Path.GetTempPath(), "flexreport-" + Guid.NewGuid().ToString("N"));
        public string Bin => Path.Combine(Root, "bin");
        public string Config => Path.Combine(Bin, "FENROTOR FlexReport SPLM.exe.config");
        /// <summary>
        /// Read afresh on each access, so WaitFor can poll it.
        /// </summary>
        public string DebugLog => string.Concat(Directory.GetFiles(Root, "*RalnoLinDebug.log_*").Select(File.ReadAllText));
        Process service;

        public Workspace()
        {
            Directory.CreateDirectory(Bin);
            foreach (string file in new[] { "FENROTOR FlexReport SPLM.exe", "FENROTOR FlexReport SPLM.exe.config", "SelbeFen.exe" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(Bin, file));
            }
        }

        static string FindStubs()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // TrimEnd is needed because the base folder ends in a slash and GetDirectoryName would
            // otherwise return the same path; with no stubs folder above, the walk throws once it
            // passes the root.
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            return Path.Combine(dir, "stubs");
        }

        /// <summary>
        /// The key is lowercased and its backslashes become folders, so SOFTWARE\A\B maps to
        /// registry/LocalMachine/software/a/b/values.xml under Root.
        /// </summary>
        string ValuesFile(string key) => Path.Combine(Root, "registry", "LocalMachine", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");

        public void SetValue(string key, string name, object value)
        {
            string file = ValuesFile(key);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            XElement values = File.Exists(file) ? XElement.Load(file) : new XElement("values");
            // Earlier entries with this name are removed so the name appears once; an int such as
            // Interval_SPLM 2 is stored with type "int", anything else as a string.
            values.Elements().Where(v => (string)v.Attribute("name") == name).Remove();
            values.Add(new XElement("value", new XAttribute("name", name), new XAttribute("type", value is int ? "int" : "string"), value));
            values.Save(file);
        }

        public string GetValue(string key, string name) =>
            XElement.Load(ValuesFile(key)).Elements().Single(v => (string)v.Attribute("name") == name).Value;

        Process Mono(string arguments, bool redirect, params (string Name, string Value)[] environment)
        {
            // UseShellExecute must be false for EnvironmentVariables and output redirection to
            // take effect.
            ProcessStartInfo start = new ProcessStartInfo("mono", arguments) { UseShellExecute = false, WorkingDirectory = Bin, RedirectStandardOutput = redirect };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            // Stubs go first on the colon-separated PATH, so programs there are found before
            // installed ones.
            start.EnvironmentVariables["PATH"] = Stubs + ":" + start.EnvironmentVariables["PATH"];
            foreach (var variable in environment)
            {
                start.EnvironmentVariables[variable.Name] = variable.Value;
            }
            return Process.Start(start);
        }

        public string RunConfigTool(string arguments)
        {
            using (Process tool = Mono("SelbeFen.exe " + arguments, true))
            {
                // Output is read to the end before waiting, so a full pipe cannot stall the tool.
                string output = tool.StandardOutput.ReadToEnd();
                tool.WaitForExit();
                return output.Trim();
            }
        }

        // Starts the service as the README does: under Mono's service host, stubs/ on PATH, its endpoint at the given address
        public void StartService(string address, int interval, params (string, string)[] environment)
        {
            // Only the placeholder address is replaced, so after the first call the config keeps
            // that address and later calls change only the interval.
            File.WriteAllText(Config, File.ReadAllText(Config).Replace("http://localhost/SPLMService", address));
            SetValue(ClientKey, "Interval_SPLM", interval);
            service = Mono("/usr/lib/mono/4.5/mono-service.exe -l:\"" + Path.Combine(Root, "lock") + "\" -d:\"" + Bin + "\" \"FENROTOR FlexReport SPLM.exe\"", false, environment);
        }

        public void StopService()
        {
            // kill with no signal number sends SIGTERM, which lets the service host run its stop
            // handling; ServiceTests checks for that in the debug log.
            Process.Start("kill", service.Id.ToString()).WaitForExit();
            service.WaitForExit();
            service = null;
        }

        public static void WaitFor(Func<bool> condition, int seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(200);
            }
            // The condition is checked once more after the loop, so one met right at the deadline
            // still passes.
            Assert.True(condition(), "not within " + seconds + " s");
        }

        public void Dispose()
        {
            if (service != null)
            {
                service.Kill();
                service.WaitForExit();
            }
            Directory.Delete(Root, true);
        }
    }

    // The FlexReport server as the tests host it: it keeps what the client sends
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    sealed class RecordingServer : IMyServiceSPLM, IDisposable
    {
        public readonly BlockingCollection<System.Data.DataTable> Denials = new BlockingCollection<System.Data.DataTable>();
        public readonly BlockingCollection<clsSPLMDetailsContract> Snapshots = new BlockingCollection<clsSPLMDetailsContract>();
        public readonly string Address;
        readonly ServiceHost host;

        public RecordingServer()
        {
            // Port 0 lets the system choose a free port, which is read and released before the
            // host opens it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/SPLMService";
            listener.Stop();
            host = new ServiceHost(this, new Uri(Address));
            host.AddServiceEndpoint(typeof(IMyServiceSPLM), new BasicHttpBinding(), "");
            host.Open();
        }

        public bool bDatabaseUpdation(clsSPLMDetailsContract clsSPLMDetailsContract)
        {
            Snapshots.Add(clsSPLMDetailsContract);
            return true;
        }

        public bool bSaveUserDeniedLogDetails(clsUserDetailLogContract dbcontract)
        {
            Denials.Add(dbcontract.DtbLogTable);
            return true;
        }

        public static T Next<T>(BlockingCollection<T> received, int seconds)
        {
            // Items come out in arrival order; if none arrives in time, the test fails.
            Assert.True(received.TryTake(out T item, seconds * 1000), "nothing arrived within " + seconds + " s");
            return item;
        }

        public void Dispose() => host.Close();
    }
}
