/*
 * Polls license usage on a timer and sends it to a remote service. The constructor reads its
 * settings from a fixed registry key and starts the timer. Each tick first parses a denial log,
 * whose path is stored in the registry, and sends any rows it finds. On ticks whose minute is a
 * multiple of the interval, it then runs the configured external program with "-m" through a
 * generated .cmd file, with output redirected to a temp file. That file is parsed into a DataSet,
 * PrepareSPLMdata maps it into the LogTable and FeatureUsage tables, and the result goes to the
 * service. The timer is off while this poll runs, and ipreviousTime holds the minute of the last
 * poll.
 */
using System;
using System.Linq;
using System.Data;
using Microsoft.Win32;
using System.IO;
using System.Threading;
using System.Data.OleDb;
using ZalbeTor.localhostSPLMClient;
using System.Globalization;
using System.ServiceModel;

namespace RalnoLin.App_Code
{
    class clsMain
    {
        /// <summary>
        /// Full hive-prefixed key path, in the form Registry.GetValue expects.
        /// </summary>
        readonly string strRegLoc = string.Empty;
        /// <summary>
        /// Path of the external program that is run each poll; the value "DEBUG" makes the poll
        /// read a fixed sample file instead.
        /// </summary>
        string strPdliceloc = string.Empty;
        string strTempPath = string.Empty;
        /// <summary>
        /// File name appended to the system temp folder to form the default output path, which is
        /// used only when the program run fails before its own output path is set.
        /// </summary>
        readonly string strTempFN = string.Empty;
        /// <summary>
        /// Serves both as the timer period (2000 ms per unit) and as the minute divisor in the poll
        /// check, so it must be nonzero.
        /// </summary>
        int iInterval;
        /// <summary>
        /// ipreviousTime starts at the construction minute, so no poll runs during the minute the
        /// object is created, even if that minute matches the interval.
        /// </summary>
        OleDbConnection cnn1; int ipreviousTime;
        System.Timers.Timer myTimer = new System.Timers.Timer();
        readonly clsmodADO clsmodADO = new clsmodADO();
        readonly clsxShell clsxShell = new clsxShell(); 
        readonly clsSPLMreader clsSPLMreader = new clsSPLMreader(); 
        /// <summary>
        /// True maps ClientNode to UserName and ClientAddress to UserHost; false maps ClientName to
        /// UserName and ClientNode to UserHost.
        /// </summary>
        bool bUserHostDefault = true;

        public clsMain()
        {
            strRegLoc = @"HKEY_LOCAL_MACHINE\SOFTWARE\FENROTOR World\FENROTOR FlexReport SPLM Client";
            strTempPath = @"%ALLUSERSPROFILE%\JTB World\FENROTOR FlexReport";
            strTempFN = "SPLMtestOutput.txt";

            try
            {
                // Registry.GetValue returns null when the key is missing, so ToString throws and
                // the catch falls back to %TEMP%; a missing value under an existing key yields ""
                // instead.
                strTempPath = Environment.ExpandEnvironmentVariables(Registry.GetValue(strRegLoc, "temp", "").ToString());
            }
            catch (Exception e)
            {
                clsmodADO.ErrorLog(" Error in Registry temp: ", e.ToString());
                try
                {
                    strTempPath = Environment.ExpandEnvironmentVariables("%TEMP%");
                }
                catch (Exception)
                {
                    clsmodADO.ErrorLog(" Error expanding %TEMP%: ", e.ToString());
                }
            }

            try
            {
                // A DWORD value unboxes to int; a missing key (null) or a value of another type
                // throws, and the catch sets 10.
                iInterval = (int)Registry.GetValue(strRegLoc, "Interval_SPLM", 10);
            }
            catch (Exception e)
            {
                clsmodADO.ErrorLog(" Error in Registry Interval: ", e.ToString());
                iInterval = 10;
            }

            try
            {
                // If this throws, strPdliceloc stays empty, so the poll tries to run an empty
                // program path.
                strPdliceloc = Registry.GetValue(strRegLoc, "pdlicelocation", "").ToString();
            }
            catch (Exception e)
            {
                clsmodADO.ErrorLog(" Error in Registry pdlicelocation: ", e.ToString());
            }

            try
            {
                RegistryKey getRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\FENROTOR World\FENROTOR FlexReport SPLM Client");
                if (getRegistryKey != null)
                {
                    // Convert.ToBoolean turns a missing value (null) into false, a nonzero DWORD
                    // into true, and parses "True"/"False" strings.
                    bUserHostDefault = Convert.ToBoolean(getRegistryKey.GetValue("bUserHostDefault"));
                }
                else
                {
                    bUserHostDefault = true;
                }
            }
            catch (Exception e)
            {
                clsmodADO.ErrorLog(" Error in Registry bUserHostDefault: ", e.ToString());
            }

            clsmodADO.DebugLog("clsMain method activated");
            myTimer.Elapsed += new System.Timers.ElapsedEventHandler(TimerEventProcessor);
            ipreviousTime = DateTime.Now.Minute;
            // With the default interval of 10, ticks come every 20 seconds, so each matching
            // minute sees about three ticks; the ipreviousTime guard lets only the first of them
            // poll.
            myTimer.Interval = 2000 * iInterval;
            myTimer.Enabled = true;
            clsmodADO.DebugLog("clsMain-Constructor. Timer activated: " + myTimer.Interval);
        }

        /// <summary>
        /// Runs on a thread-pool thread for each timer tick. Denial logs are handled on every tick;
        /// the program-based poll runs only on matching minutes.
        /// </summary>
        private void TimerEventProcessor(Object myObject, EventArgs myEventArgs)
        {
            // Captured once, so every LogTable row from this tick gets the same SnapShotDate.
            var dNow = DateTime.Now;
            clsmodADO.DebugLog("TimerEventProcessor. dNow: " + dNow);

            try
            {
                string strFileInfo = string.Empty;
                System.Data.DataTable dtUserDeniedLogDetails = new System.Data.DataTable();

                clsLogDetails clsLogDetails = new clsLogDetails();
                // Read the Log File Path from Registry
                using (RegistryKey localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32))
                {
                    RegistryKey getRegistryKey = localMachine.OpenSubKey(@"SOFTWARE\FENROTOR World\FENROTOR FlexReport SPLM Client\SPLM\SPLMFilePath");
                    if (getRegistryKey != null)
                    {
                        strFileInfo = Convert.ToString(getRegistryKey.GetValue("strFilePath"));
                        clsmodADO.DebugLog("strFileInfo: " + strFileInfo);
                    }
                }

                // When no path is configured, the denial phase is skipped entirely.
                if (!string.IsNullOrEmpty(strFileInfo))
                {
                    // Parses the log file into the table; the remaining arguments are passed as
                    // fixed values.
                    dtUserDeniedLogDetails = clsLogDetails.fillDataTable(true, strFileInfo, 0, 0, "", 0, "", dtUserDeniedLogDetails);

                    System.Data.DataTable dtUserDeniedLogDetailsView = new System.Data.DataTable();

                    dtUserDeniedLogDetailsView = clsLogDetails.Flexdebug(dtUserDeniedLogDetails);
                    // A DataTable needs a TableName before it can be serialized for the service
                    // call.
                    dtUserDeniedLogDetailsView.TableName = "tblDeniedUserLog";
                    clsmodADO.DebugLog("dtUserDeniedLogDetails count: " + dtUserDeniedLogDetailsView.Rows.Count);

                    MyServiceSPLMClient ws1 = new MyServiceSPLMClient();
                    clsUserDetailLogContract clsUserDetailLogContract = new clsUserDetailLogContract();
                    // The service is called only when the processed table has rows.
                    if (dtUserDeniedLogDetailsView.Rows.Count > 0)
                    {
                        clsUserDetailLogContract.DtbLogTable = dtUserDeniedLogDetailsView;
                        lock (ws1)
                        {
                            ws1.bSaveUserDeniedLogDetails(clsUserDetailLogContract);
                            clsUserDetailLogContract.DtbLogTable.Clear();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors here are only logged, so the polling phase below still runs.
                clsmodADO.ErrorLog(DateTime.Now.ToString() + " Error in Getting Log Details: ", e.ToString());
            }

            // Integer division keeps only interval multiples: with interval 10, minute 23 gives
            // 23/10*10 = 20 ≠ 23 and is skipped, while minute 30 gives 30 and passes. With
            // interval 7, polls fall on minutes 0, 7, …, 56, then 0 again.
            if (((DateTime.Now.Minute / iInterval) * iInterval) == DateTime.Now.Minute)
            {
                if (ipreviousTime != DateTime.Now.Minute) //this restricts execution twice in the same minute
                {
                    try
                    {
                        clsmodADO.DebugLog("if (ipreviousTime != DateTime.Now.Minute): Condition gets true. ipreviousTime: " + ipreviousTime + " DateTime.Now.Minute: " + DateTime.Now.Minute);

                        // Stops further ticks while the external program and service call run, so
                        // slow polls do not overlap. The timer is turned back on after the outer
                        // catch.
                        myTimer.Enabled = false;
                        ipreviousTime = DateTime.Now.Minute;

                        string strPDLICE = string.Empty;
                        string strOutLoc = string.Empty;

                        strPDLICE = strPdliceloc;

                        try
                        {
                            strOutLoc = System.IO.Path.GetTempPath() + strTempFN;
                        }
                        catch (Exception e)
                        {
                            clsmodADO.ErrorLog(" Error in  strOutLoc = System.IO.Path.GetTempPath() + strTempFN: ", "strTempFN: " + strTempFN + " " + e.ToString());
                        }

                        string strTemp = string.Empty;
                        string strTempName1 = string.Empty;
                        string strTempName2 = string.Empty;
                        string strGoFile = string.Empty;

                        if (strPDLICE != "DEBUG")
                        {
                            try
                            {
                                // Get a unique temp file name with extension .tmp.
                                try
                                {
                                    // GetTempFileName creates an empty .tmp file; only its unique
                                    // name is needed here.
                                    strTemp = System.IO.Path.GetTempFileName(); //generates an empty temp file
                                }
                                catch (Exception e)
                                {
                                    clsmodADO.ErrorLog(" Error in  strTemp = System.IO.Path.GetTempFileName(): ", "strTemp: " + strTemp + " " + e.ToString());
                                }
                                // Appending ".cmd" gives a distinct, unused name for the batch
                                // file. The .tmp placeholder itself is deleted below.
                                strTempName1 = strTemp + ".cmd"; //appends .cmd after the random filename 
                                // This will be the .cmd file we use
                                // Get a unique temp file name with extension .tmp.
                                try
                                {
                                    // The second temp file stays on disk as the redirect target;
                                    // ">" overwrites it with the program output.
                                    strTempName2 = System.IO.Path.GetTempFileName();
                                }
                                catch (Exception e)
                                {
                                    clsmodADO.ErrorLog(" Error in  strTempName2 = System.IO.Path.GetTempFileName(): ", "strTempName2: " + strTempName2 + " " + e.ToString());
                                }
                                try
                                {
                                    System.IO.File.Delete(strTemp); //deletes the tmp file only
                                }
                                catch (Exception e)
                                {
                                    clsmodADO.ErrorLog(" Error in File.Delete(strTemp): ", "strTemp: " + strTemp + " " + e.ToString());
                                }

                                // Builds one command line; for example, program C:\a b\x.exe and
                                // output C:\T\t1.tmp give "C:\a b\x.exe" -m > "C:\T\t1.tmp". The
                                // quotes keep paths with spaces intact.
                                strGoFile = "\"" + strPDLICE + "\" -m > \"" + strTempName2 + "\"";
                                clsmodADO.DebugLog("strGoFile reached strGoFile: " + strGoFile);

                                clsmodADO.DebugLog("strTempName1: " + strTempName1);
                                clsmodADO.DebugLog("strTempName2: " + strTempName2);

                                try
                                {
                                    // Writes that command as the only line of the batch file.
                                    using (StreamWriter sw1 = new StreamWriter(strTempName1)) //creates a .cmd file
                                    {
                                      sw1.WriteLine(strGoFile);
                                      sw1.Close();
                                    }
                                    clsmodADO.DebugLog("Reached sw1 = new StreamWriter(strTempName1): " + strTempName1);
                                }
                                catch (Exception e)
                                {
                                    clsmodADO.ErrorLog(" StreamWriter sw = new StreamWriter(strTempName1): ", "strTempName1= " + strTempName1 + " " + e.ToString());
                                }

                                // The reader below opens strTempName2 right after this call
                                // returns.
                                clsxShell.xShell(strTempName1, strGoFile, 0, true); //executes the .cmd file
                                // From here on, the output is read from the redirect target
                                // instead of the default path.
                                strOutLoc = strTempName2; //strTempName2 is the .tmp file which stores the results, thats why we have given this path for output
                                try
                                {
                                    // Only the batch file is removed here; the output file is kept
                                    // until it has been parsed.
                                    System.IO.File.Delete(strTempName1); //deletes only the .cmd file
                                }
                                catch (Exception e)
                                {
                                    clsmodADO.ErrorLog(" Error in File.Delete(strTempName1): ", "strTempName1: " + strTempName1 + " " + e.ToString());
                                }
                            }
                            catch (Exception e)
                            {
                                clsmodADO.ErrorLog(" Error in strPDLICE != DEBUG: ", "strGoFile: " + strGoFile + " TempName1: " + strTempName1 + " " + e.ToString());
                            }
                        }

                        // Columns without a type hold strings. The two Int32 columns convert the
                        // string values assigned in PrepareSPLMdata.
                        DataTable dtFeatureUsage = new DataTable("FeatureUsage");
                        dtFeatureUsage.Columns.Add("PortAtServer");
                        dtFeatureUsage.Columns.Add("Feature");
                        dtFeatureUsage.Columns.Add("AvailableLicences", Type.GetType("System.Int32"));
                        dtFeatureUsage.Columns.Add("UsedLicences", Type.GetType("System.Int32"));
                        dtFeatureUsage.Columns.Add("FeatureStatus");

                        // Row layout sent to the service for each checked-out license;
                        // PrepareSPLMdata fills one row per session row.
                        DataTable dtLogTable = new DataTable("LogTable");
                        dtLogTable.Columns.Add("PortAtServer");
                        dtLogTable.Columns.Add("Server");
                        dtLogTable.Columns.Add("Port");
                        dtLogTable.Columns.Add("UserName");
                        dtLogTable.Columns.Add("UserHost");
                        dtLogTable.Columns.Add("Display");
                        dtLogTable.Columns.Add("Feature");
                        dtLogTable.Columns.Add("SnapShotDate", Type.GetType("System.DateTime"));
                        dtLogTable.Columns.Add("LingerDate", Type.GetType("System.DateTime"));
                        dtLogTable.Columns.Add("CheckedOutDate", Type.GetType("System.DateTime"));
                        dtLogTable.Columns.Add("LicHandle", Type.GetType("System.Int32"));
                        dtLogTable.Columns.Add("Reserved");
                        dtLogTable.Columns.Add("LicenseType");
                        dtLogTable.Columns.Add("Licenses");
                        dtLogTable.Columns.Add("LicenseSystem");

                        DataSet myDataSet = new DataSet();

                        if (strPdliceloc == "DEBUG") //for testing
                        {
                            // Replaces the program output with a fixed sample file for testing.
                            strOutLoc = @"D:\devuser\FENROTOR FlexReport\other logs\SPLM\denials\soltevo\loggingfileV12 - Copy (2).txt";
                        } //for testing
                        clsmodADO.DebugLog("strOutLoc: " + strOutLoc);
                        
                        // PrepareSPLMdata expects Tables[0] to hold sessions and Tables[1] to hold
                        // features.
                        myDataSet = clsSPLMreader.SPLMreader(strOutLoc);

                        // Fills dtLogTable and dtFeatureUsage in place.
                        PrepareSPLMdata(dNow, myDataSet, dtLogTable, dtFeatureUsage);

                        // deleting strTemp path3 (strTempName2)
                        try
                        {
                            // Runs after parsing, since the reader needs the file.
                            System.IO.File.Delete(strTempName2); //deletes the .tmp which stores the results
                        }
                        catch (Exception e)
                        {
                            clsmodADO.ErrorLog(" Error in File.Delete(strTempName2): ", "strTempName2: " + strTempName2 + "  " + e.ToString());
                        }

                        // The same dtLogTable instance is assigned to both log properties.
                        clsSPLMDetailsContract clsSPLMDetailsContract = new clsSPLMDetailsContract();
                        clsSPLMDetailsContract.DtbFeatureUsage = dtFeatureUsage;
                        clsSPLMDetailsContract.DtbLogTable = dtLogTable;
                        clsSPLMDetailsContract.DtbLogTableTmp = dtLogTable;

                        clsmodADO.DebugLog("dtFeatureUsage count: " + dtFeatureUsage.Rows.Count);
                        clsmodADO.DebugLog("dtLogTable count: " + dtLogTable.Rows.Count);
                        clsmodADO.DebugLog("DataTables are send to the service");

                        try
                        {
                            // A new proxy is created for each poll; a failure is logged and the
                            // timer is still re-enabled below.
                            MyServiceSPLMClient ws = new MyServiceSPLMClient();
                            ws.bDatabaseUpdation(clsSPLMDetailsContract);
                            clsmodADO.DebugLog("Datas Updated in database successfully");
                        }
                        catch (Exception e)
                        {
                            clsmodADO.ErrorLog(" Error in Send Datas to the Service and Update in Database: ", e.ToString());
                            clsmodADO.DebugLog("Error in Send Datas to the Service and Update in Database");
                        }
                    }
                    catch (Exception e)
                    {
                        clsmodADO.ErrorLog(" Error in timer: ", e.ToString());
                    }

                    // Reached whether the poll succeeded or failed, because all errors above are
                    // caught.
                    myTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Copies rows from the parsed DataSet into the two outgoing tables. The feature and
        /// session parts are in separate try blocks, so a failure in one still lets the other run.
        /// In either part, a bad row stops that loop, and rows already added stay in the table.
        /// </summary>
        private void PrepareSPLMdata(DateTime dTimeStamp, DataSet dsSPLM, DataTable dtLogTable, DataTable dtFeatureUsage)
        {
            clsmodADO.DebugLog(" PrepareSPLMdata started ");
            try
            {
                // Sorts features by name and copies them into a new table, leaving the source
                // DataSet unchanged.
                DataTable dtFeatureUsageView = new DataView(dsSPLM.Tables[1]) { Sort = "Feature" }.ToTable();

                foreach (DataRow dtFeatureUsageRow in dtFeatureUsageView.Rows)
                {
                    clsmodADO.DebugLog("Server: " + dtFeatureUsageRow["Server"]);
                    clsmodADO.DebugLog("Feature: " + dtFeatureUsageRow["Feature"]);
                    clsmodADO.DebugLog("AvailableLicences: " + dtFeatureUsageRow["FeatureCount"]);
                    clsmodADO.DebugLog("UsedLicences: " + dtFeatureUsageRow["FeatureUsed"]);

                    DataRow drNewRow = dtFeatureUsage.NewRow();

                    // The port is fixed: a Server of "lic01" becomes "27000@lic01".
                    drNewRow["PortAtServer"] = "27000@" + dtFeatureUsageRow["Server"].ToString();
                    drNewRow["Feature"] = dtFeatureUsageRow["Feature"].ToString();
                    // The string value is converted to the Int32 column type; a non-numeric count
                    // throws and ends the feature loop.
                    drNewRow["AvailableLicences"] = dtFeatureUsageRow["FeatureCount"].ToString();
                    drNewRow["UsedLicences"] = dtFeatureUsageRow["FeatureUsed"].ToString();
                    drNewRow["FeatureStatus"] = string.Empty;

                    dtFeatureUsage.Rows.Add(drNewRow);
                }

                clsmodADO.DebugLog("FeatureUsageView Count:" + dtFeatureUsageView.Rows.Count);
            }
            catch (Exception e)
            {
                clsmodADO.ErrorLog(" Error in PrepareSPLMdata: ", e.ToString());
                clsmodADO.DebugLog(" Error in PrepareSPLMdata: " + e.ToString());
            }

            try
            {
                DataView dvLogTable = new DataView(dsSPLM.Tables[0]);
                DataTable dtLogTableView = dvLogTable.ToTable();

                foreach (DataRow dtLogRow in dtLogTableView.Rows)
                {
                    DataRow drNewRow = dtLogTable.NewRow();

                    drNewRow["PortAtServer"] = "27000@" + dtLogRow["Server"].ToString();
                    drNewRow["Server"] = dtLogRow["Server"].ToString();
                    drNewRow["Port"] = "27000";

                    // Chooses the user and host columns according to the registry flag read at
                    // construction.
                    if (bUserHostDefault)
                    {
                        drNewRow["UserName"] = dtLogRow["ClientNode"].ToString();
                        drNewRow["UserHost"] = dtLogRow["ClientAddress"].ToString();
                    }
                    else
                    {
                        drNewRow["UserName"] = dtLogRow["ClientName"].ToString();
                        drNewRow["UserHost"] = dtLogRow["ClientNode"].ToString();
                    }

                    drNewRow["Display"] = string.Empty;
                    drNewRow["Feature"] = dtLogRow["ProdTag"].ToString();
                    drNewRow["SnapShotDate"] = dTimeStamp;
                    drNewRow["LingerDate"] = DBNull.Value;
                    // Parsed with en-US rules (month first) whatever the machine culture is; an
                    // unparsable value throws and ends the session loop.
                    drNewRow["CheckedOutDate"] = DateTime.Parse(dtLogRow["CheckoutTime"].ToString(), new CultureInfo("en-US", false));
                    // The PID string is converted to the Int32 LicHandle column.
                    drNewRow["LicHandle"] = dtLogRow["PID"].ToString();
                    drNewRow["Reserved"] = string.Empty;
                    drNewRow["LicenseType"] = dtLogRow["Batch"].ToString();
                    // Stored as "0", because the Licenses column has no type and so holds strings.
                    drNewRow["Licenses"] = 0;
                    drNewRow["LicenseSystem"] = "SPLM";

                    dtLogTable.Rows.Add(drNewRow);
                }

                clsmodADO.DebugLog("LogTableView Count:" + dtLogTableView.Rows.Count);
            }
            catch (Exception e)
            {
                clsmodADO.ErrorLog(" Error in PrepareSPLMdata2: ", e.ToString());
                clsmodADO.DebugLog(" Error in PrepareSPLMdata2: " + e.ToString());
            }

            clsmodADO.DebugLog(" PrepareSPLMdata ended ");
        }
    }
}
