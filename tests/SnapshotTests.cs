/*
 * Checks the licence snapshot: the service runs the pdlice named in the registry and sends one row
 * per feature with available and used counts and one log row per checked-out licence.
 * SPLMreaderTests call clsSPLMreader directly to pin which report lines it keeps and the columns
 * it builds.
 */
using System.Data;
using System.IO;
using System.Linq;
using RalnoLin.App_Code;
using Xunit;

namespace FlexReport.Tests
{
    public class SnapshotTests
    {
        [Fact]
        public void PdliceReportArrivesAsFeatureUsageAndLogTable()
        {
            using (RecordingServer server = new RecordingServer())
            using (Workspace workspace = new Workspace())
            {
                string state = Path.Combine(workspace.Root, "pdlice.state");
                File.WriteAllLines(state, new[]
                {
                    "FEATURE,NX_DESIGN,5",
                    "FEATURE,NX_CAM,2",
                    "CLIENT,ws01,10.0.0.5,anna,NX_DESIGN,12/11/2026 9:00:00 AM,4711,0",
                    "CLIENT,ws02,10.0.0.6,bert,NX_DESIGN,12/11/2026 1:05:00 PM,4712,0",
                    "CLIENT,ws03,10.0.0.7,carl,NX_CAM,12/10/2026 10:15:30 PM,4713,1",
                });
                // The state file's path goes into the service's environment as PDLICE_STATE.
                workspace.SetValue(Workspace.ClientKey, "pdlicelocation", Path.Combine(Workspace.Stubs, "pdlice"));
                workspace.StartService(server.Address, 1, ("PDLICE_STATE", state));

                // The used count matches the CLIENT lines per feature, 2 for NX_DESIGN, and NX_CAM
                // comes first although the state lists NX_DESIGN first.
                var snapshot = RecordingServer.Next(server.Snapshots, 90);
                Assert.Equal(new[] { "NX_CAM 2 1", "NX_DESIGN 5 2" },
                    snapshot.DtbFeatureUsage.Select().Select(r => $"{r["Feature"]} {r["AvailableLicences"]} {r["UsedLicences"]}"));
                // A checkout given as "1:05:00 PM" arrives as a date value, formatted here as
                // 13:05:00, and each row is marked SPLM.
                Assert.Equal(new[]
                {
                    "anna ws01 NX_DESIGN 2026-12-11 09:00:00 4711 0 SPLM",
                    "bert ws02 NX_DESIGN 2026-12-11 13:05:00 4712 0 SPLM",
                    "carl ws03 NX_CAM 2026-12-10 22:15:30 4713 1 SPLM",
                }, snapshot.DtbLogTable.Select().Select(r =>
                    $"{r["UserName"]} {r["UserHost"]} {r["Feature"]} {r["CheckedOutDate"]:yyyy-MM-dd HH:mm:ss} {r["LicHandle"]} {r["LicenseType"]} {r["LicenseSystem"]}"));
            }
        }
    }

    public class SPLMreaderTests
    {
        static DataSet Read(params string[] lines)
        {
            string report = Path.GetTempFileName();
            File.WriteAllLines(report, lines);
            return new clsSPLMreader().SPLMreader(report);
        }

        [Fact]
        public void OtherLinesArePassedOver()
        {
            // Only the five-field FEATURE line and the nine-field CLIENT line are kept; the
            // heading, the empty line, the three-field CLIENT and the LICENSE line are skipped.
            DataSet report = Read("pdlice report", "", "FEATURE,srv,NX_CAM,2,1", "CLIENT,srv,ws03", "LICENSE,srv,NX_CAM,2",
                "CLIENT,srv,ws03,10.0.0.7,carl,NX_CAM,12/10/2026 10:15:30 PM,4713,1");
            Assert.Equal(new[] { "srv|ws03|10.0.0.7|carl|NX_CAM|12/10/2026 10:15:30 PM|4713|1" },
                report.Tables[0].Select().Select(r => string.Join("|", r.ItemArray)));
            Assert.Equal(new[] { "srv|NX_CAM|2|1" }, report.Tables[1].Select().Select(r => string.Join("|", r.ItemArray)));
        }

        [Fact]
        public void EmptyReportGivesBothTablesEmpty()
        {
            // With no lines, both tables still carry their full column lists in this order.
            DataSet report = Read();
            Assert.Equal(new[] { "Server", "ClientNode", "ClientAddress", "ClientName", "ProdTag", "CheckoutTime", "PID", "Batch" },
                report.Tables[0].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { "Server", "Feature", "FeatureCount", "FeatureUsed" },
                report.Tables[1].Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Empty(report.Tables[0].Rows);
            Assert.Empty(report.Tables[1].Rows);
        }
    }
}
