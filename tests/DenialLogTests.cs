/*
 * Checks how denial lines reach the server in two ways: through the running service, whose ticks
 * send new lines of the log named in the registry, and through clsLogDetails directly, whose
 * Flexdebug merges repeated denials. DenialLog writes lines in the layout Flexdebug reads and
 * turns each result row into one string of user, host, feature, first, last, OUT and count.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RalnoLin.App_Code;
using Xunit;

namespace FlexReport.Tests
{
    /// <summary>
    /// Line puts the time's seconds of day in field [2], so "09:00:10" gives 9×3600+10 = 32410, and
    /// builds the host as "host-" plus the user.
    /// </summary>
    static class DenialLog
    {
        // A line of the SPLM denial log as Flexdebug reads it: [2] seconds, [3] time, [6] feature, [8] user, [9] host
        public static string Line(string user, string feature, string time) =>
            "11,1," + TimeSpan.Parse(time).TotalSeconds + ",2026-12-11 " + time + ",0,0," + feature + ",0," + user + ",host-" + user;

        public static string[] Rows(DataTable table) =>
            table.Select().Select(r => $"{r["UserName"]} {r["HostName"]} {r["AppName"]} {r["FirstDenial"]:HH:mm:ss} {r["LastDenial"]:HH:mm:ss} {r["OUT"]:HH:mm:ss} {r["Denials"]}").ToArray();
    }

    public class DenialLogTests
    {
        [Fact]
        public void TickSendsTheGroupedDenialsToTheServer()
        {
            using (RecordingServer server = new RecordingServer())
            using (Workspace workspace = new Workspace())
            {
                string log = Path.Combine(workspace.Root, "denials.log");
                File.WriteAllLines(log, new[]
                {
                    DenialLog.Line("carl", "NX_CAM", "08:59:50"),
                    "# not a denial",
                    DenialLog.Line("anna", "NX_DESIGN", "09:00:00"),
                    DenialLog.Line("anna", "NX_DESIGN", "09:00:10"),
                    DenialLog.Line("anna", "NX_DESIGN", "09:00:20"),
                    DenialLog.Line("bert", "NX_DESIGN", "09:00:25"),
                    DenialLog.Line("dora", "NX_CAM", "09:01:40"),
                    DenialLog.Line("dora", "NX_CAM", "09:01:45"),
                });
                // The service finds the log through this value in the workspace's own registry.
                workspace.SetValue(Workspace.ClientKey + @"\SPLM\SPLMFilePath", "strFilePath", log);
                workspace.StartService(server.Address, 2);

                Assert.Equal(new[]
                {
                    "carl host-carl NX_CAM 08:59:50 08:59:50 09:00:00 1",
                    "anna host-anna NX_DESIGN 09:00:00 09:00:20 09:00:20 3",
                    "bert host-bert NX_DESIGN 09:00:25 09:00:25 09:01:40 1",
                    "dora host-dora NX_CAM 09:01:40 09:01:45 09:01:45 2",
                }, DenialLog.Rows(RecordingServer.Next(server.Denials, 30)));
            }
        }

        [Fact]
        public void LaterTicksSendOnlyNewLinesAndAShorterOrNewLogStartsFromItsFirstLine()
        {
            using (RecordingServer server = new RecordingServer())
            using (Workspace workspace = new Workspace())
            {
                string log = Path.Combine(workspace.Root, "denials.log");
                File.WriteAllLines(log, new[] { DenialLog.Line("anna", "NX_DESIGN", "09:00:00"), DenialLog.Line("bert", "NX_CAM", "09:05:00") });
                workspace.SetValue(Workspace.ClientKey + @"\SPLM\SPLMFilePath", "strFilePath", log);
                workspace.StartService(server.Address, 2);
                Assert.Equal(2, RecordingServer.Next(server.Denials, 30).Rows.Count);

                // After the first tick, appending one line must bring only that line, so earlier
                // lines are not sent again.
                File.AppendAllLines(log, new[] { DenialLog.Line("carl", "NX_CAM", "09:10:00") });
                Assert.Equal(new[] { "carl host-carl NX_CAM 09:10:00 09:10:00 09:10:00 1" }, DenialLog.Rows(RecordingServer.Next(server.Denials, 30)));

                // The rewritten file is shorter than the part already sent, and the expected row
                // shows that reading restarts at its first line.
                File.WriteAllLines(log, new[] { DenialLog.Line("eve", "NX_CAM", "09:20:00") });
                Assert.Equal(new[] { "eve host-eve NX_CAM 09:20:00 09:20:00 09:20:00 1" }, DenialLog.Rows(RecordingServer.Next(server.Denials, 30)));
                workspace.StopService();

                // After a restart with strFilePath changed to another file, that file's only line
                // is sent.
                string newLog = Path.Combine(workspace.Root, "denials2.log");
                File.WriteAllLines(newLog, new[] { DenialLog.Line("dora", "NX_CAM", "10:00:00") });
                workspace.SetValue(Workspace.ClientKey + @"\SPLM\SPLMFilePath", "strFilePath", newLog);
                workspace.StartService(server.Address, 2);
                Assert.Equal(new[] { "dora host-dora NX_CAM 10:00:00 10:00:00 10:00:00 1" }, DenialLog.Rows(RecordingServer.Next(server.Denials, 30)));
            }
        }
    }

    // Flexdebug's grouping of repeated denials, in this process with a registry of its own
    public class DenialGroupingTests
    {
        /// <summary>
        /// Runs once before the class's tests, so every Registry call of this process uses this one
        /// fresh folder.
        /// </summary>
        static DenialGroupingTests() =>
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "flexreport-" + Guid.NewGuid().ToString("N")));

        static string[] Group(params string[] lines) => Group(1, lines);

        /// <summary>
        /// Points strFilePath at a temp file holding the lines and adds that same file rows times
        /// to one input table before Flexdebug groups it. The static dtDeniedUserLog is cleared
        /// first so rows from an earlier call do not carry into this result.
        /// </summary>
        static string[] Group(int rows, params string[] lines)
        {
            string log = Path.GetTempFileName();
            File.WriteAllLines(log, lines);
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + Workspace.ClientKey + @"\SPLM\SPLMFilePath", "strFilePath", log);
            clsLogDetails.dtDeniedUserLog.Clear();
            clsLogDetails logDetails = new clsLogDetails();
            DataTable input = new DataTable();
            for (int row = 0; row < rows; ++row)
            {
                logDetails.fillDataTable(true, log, 0, 0, "", 0, "", input);
            }
            return DenialLog.Rows(logDetails.Flexdebug(input));
        }

        [Fact]
        public void RunEndedByAnotherUserEndsAtItsOwnLastLine()
        {
            // Bert's line ends anna's run, but its OUT is her own last line, 09:00:20, not bert's
            // 09:00:30.
            Assert.Equal(new[]
            {
                "anna host-anna NX_DESIGN 09:00:00 09:00:20 09:00:20 3",
                "bert host-bert NX_DESIGN 09:00:30 09:00:30 09:00:30 1",
            }, Group(DenialLog.Line("anna", "NX_DESIGN", "09:00:00"), DenialLog.Line("anna", "NX_DESIGN", "09:00:10"),
                DenialLog.Line("anna", "NX_DESIGN", "09:00:20"), DenialLog.Line("bert", "NX_DESIGN", "09:00:30")));
        }

        [Fact]
        public void RunReachingTheEndOfTheLogIsSentOnce()
        {
            // Bert's lone denial takes anna's 09:00:00 as OUT, and anna's run, which closes the
            // log, is reported once.
            Assert.Equal(new[]
            {
                "bert host-bert NX_DESIGN 08:59:00 08:59:00 09:00:00 1",
                "anna host-anna NX_DESIGN 09:00:00 09:00:20 09:00:20 3",
            }, Group(DenialLog.Line("bert", "NX_DESIGN", "08:59:00"), DenialLog.Line("anna", "NX_DESIGN", "09:00:00"),
                DenialLog.Line("anna", "NX_DESIGN", "09:00:10"), DenialLog.Line("anna", "NX_DESIGN", "09:00:20")));
        }

        [Fact]
        public void AFileListedTwiceGivesItsRowsOnce()
        {
            // The file is added to the input twice, yet its two lines come out as one run counted
            // 2, not 4.
            Assert.Equal(new[] { "anna host-anna NX_DESIGN 09:00:00 09:00:10 09:00:10 2" },
                Group(2, DenialLog.Line("anna", "NX_DESIGN", "09:00:00"), DenialLog.Line("anna", "NX_DESIGN", "09:00:10")));
        }

        [Fact]
        public void DenialsOverAMinuteApartAreNotGrouped()
        {
            // A gap of 90 s keeps anna's lines as two rows, each with OUT at its own time, while
            // the 10 s gaps above merge.
            Assert.Equal(new[]
            {
                "anna host-anna NX_DESIGN 09:00:00 09:00:00 09:00:00 1",
                "anna host-anna NX_DESIGN 09:01:30 09:01:30 09:01:30 1",
            }, Group(DenialLog.Line("anna", "NX_DESIGN", "09:00:00"), DenialLog.Line("anna", "NX_DESIGN", "09:01:30")));
        }
    }
}
