/*
 * Starts the service with the detailed debug log switched on and no RecordingServer, since only
 * the debug log is checked. The test waits up to 30 s for the timer callback's line, then checks
 * the start line and, after a stop signal, the OnStop line.
 */
using Xunit;

namespace FlexReport.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void ServiceHostStartsTheTimerAndStopLogsItsLine()
        {
            using (Workspace workspace = new Workspace())
            {
                workspace.SetValue(Workspace.ClientKey + @"\SPLM\SPLMClientDetailedLog", "chkDebugLogcreation", "True");
                workspace.StartService("http://127.0.0.1:9/SPLMService", 1);

                Workspace.WaitFor(() => workspace.DebugLog.Contains("TimerEventProcessor"), 30);
                Assert.Contains("clsMain method activated", workspace.DebugLog);

                workspace.StopService();
                Assert.Contains("Application stopped-OnStop event in clsSPLMWindowsService", workspace.DebugLog);
            }
        }
    }
}
