/*
 * Keeps a Jet/OLE DB database of license usage and log snapshots, and writes plain-text debug and
 * error logs beside the application. A caller opens a connection with ADONET_OpenDB and passes it
 * to every other method. The table-creation and ALTER methods build or upgrade the schema, and the
 * ADONET_Add and Put methods insert rows. GetLogTablePrev and PutLogTablePrev move
 * tblUserDetailedLogPrev to and from an in-memory DataTable. Every command binds values through
 * the three private parameter helpers. Those helpers add positional parameters, so the order of
 * the helper calls must match the order of the question marks in the SQL.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Data;

namespace RalnoLin.App_Code
{
    /// <summary>
    /// Instance methods need a connection from ADONET_OpenDB. The two static log writers can be
    /// called without an instance, but DebugLog writes only after some instance's constructor has
    /// turned the shared flag on.
    /// </summary>
    class clsmodADO
    {

        /// <summary>
        /// Static, so every instance and every static call shares one switch. It starts false, and
        /// only the constructor changes it. Once it is set true, a later constructor leaves it true
        /// unless that constructor finds the registry key and reads a false value.
        /// </summary>
        private static bool bDetailedDebugLog;

        public string strArgFile = String.Empty;

        /// <summary>
        /// Reads the detailed-logging switch from the local machine registry each time an instance
        /// is created. A missing key leaves the flag unchanged rather than forcing it off.
        /// </summary>
        public clsmodADO()
        {
            try
            {
                // OpenSubKey returns null when the key is absent, and the null check below relies
                // on that. Access problems throw instead and land in the catch.
                RegistryKey regADM = Microsoft.Win32.Registry.LocalMachine
                    .OpenSubKey(@"SOFTWARE\FENROTOR World\FENROTOR FlexReport SPLM Client\SPLM\SPLMClientDetailedLog");

                if (!(regADM == null))
                {
                    // Convert.ToBoolean turns a missing value (null) into false and a numeric
                    // value such as a DWORD into true when nonzero. A string must read "True" or
                    // "False", otherwise a FormatException goes to the catch and the flag keeps
                    // its previous value.
                    bDetailedDebugLog = Convert.ToBoolean(regADM.GetValue("chkDebugLogcreation"));
                }

            }
            catch (Exception e)
            {
                // Registry failures are only logged, so constructing the class never throws
                // because of the registry.
                clsmodADO.ErrorLog(" Error in Registry chkDebugLogcreation: ", e.ToString());
            }
        }


        //An external callable function for the Debug.log writer

        public static void DebugLog(string strDescription)
        {

            // When detailed logging is off, the call returns at once and touches no files, so
            // calls scattered through the data methods cost almost nothing.
            if (bDetailedDebugLog)
            {
                try
                {
                    string strAppFullPath = String.Empty;
                    string strFileName = String.Empty;
                    string strFileDate = String.Empty;

                    string tDateYear = String.Empty;
                    string tDateMonth = String.Empty;
                    string tDateDay = String.Empty;

                    // BaseDirectory normally ends with a separator, so "Detailed Logs" becomes a
                    // subfolder of the application folder.
                    string strAppPath = AppDomain.CurrentDomain.BaseDirectory + "Detailed Logs";

                    strAppFullPath = strAppPath + "\\" + "RalnoLinDebug.log";
                    DirectoryInfo dir = new DirectoryInfo(strAppPath);
                    //if not exist directory -> create it
                    if (!dir.Exists)
                    {
                        // Create is reached only when the folder is missing, so repeated calls
                        // don't fail on an existing directory.
                        dir.Create();
                    }

                    //Get the year and month from the date to make a different file for each month

                    tDateYear = DateTime.Now.Year.ToString();
                    tDateMonth = DateTime.Now.Month.ToString();
                    tDateDay = DateTime.Now.Day.ToString();

                    // Year, month and day are not zero-padded, so the file name changes each
                    // calendar day and reads like <year>-<month>-<day>, with one-digit months and
                    // days kept as one digit.
                    strFileDate = tDateYear + "-" + tDateMonth + "-" + tDateDay;

                    // The final name keeps the ".log" from above and adds "_<date>.txt", giving
                    // RalnoLinDebug.log_<date>.txt. Passing true appends to that day's file
                    // instead of overwriting it.
                    StreamWriter swLog = new StreamWriter(strAppFullPath + "_" + strFileDate + ".txt", true);
                    //open a log file in this directory
                    swLog.WriteLine(DateTime.Now.ToString() + " ==>   " + strDescription);
                    //write to the file with date/time for each log entry
                    swLog.Flush();
                    //close the file
                    swLog.Close();

                }
                catch (Exception e)
                {
                    // A failure while writing the debug log is sent to the error log instead, so
                    // DebugLog never throws to its caller.
                    clsmodADO.ErrorLog(" Error in Write Detailed Debug: ", e.ToString());
                }
            }
        }

        /// <summary>
        /// Appends one line to the daily error file. Both parts are written even when the second
        /// one is empty, as the permission hints in ADONET_OpenDB are.
        /// </summary>
        public static void ErrorLog(string strDescription, string strErrorMsg)
        {
            //This is sub writes out logs to the error file
            string strLogLine = String.Empty;
            string curAppPath = String.Empty;
            string strFileName = String.Empty;
            string strAppDirFullPath = String.Empty;

            string strFileDate = String.Empty;

            string strAppName = String.Empty;

            //Get the year and month from the date to make a different file for each month
            string tDateYear = String.Empty;
            string tDateMonth = String.Empty;
            string tDateDay = String.Empty;

            // The empty catch below swallows every failure, including an unwritable folder. Error
            // logging therefore never throws, which lets every catch block in this class call it
            // safely.
            try
            {
                //get year and month to create the error log files
                strLogLine = DateTime.Now.ToString() + " ==> ";
                // Error files go in an ErrorLogFiles subfolder of the application folder, kept
                // apart from the detailed debug logs.
                string strAppPath = AppDomain.CurrentDomain.BaseDirectory + "ErrorLogFiles";
                strAppDirFullPath = strAppPath;
                strFileName = strAppPath + "\\" + "RalnoLin-ErrorLog";

                DirectoryInfo dir = new DirectoryInfo(strAppPath);
                //if the directory doesn't exist: create it
                if (!dir.Exists)
                {
                    dir.Create();
                }

                //Get the year and month from the date to make a different file for each month
                tDateYear = DateTime.Now.Year.ToString();
                tDateMonth = DateTime.Now.Month.ToString();
                tDateDay = DateTime.Now.Day.ToString();

                // Uses the same unpadded year-month-day stamp as DebugLog, so a new error file
                // starts each calendar day.
                strFileDate = tDateYear + "-" + tDateMonth + "-" + tDateDay;

                // The file is RalnoLin-ErrorLog_<date>.txt. Opening it in append mode keeps
                // earlier entries from the same day.
                StreamWriter swLog = new StreamWriter(strFileName + "_" + strFileDate + ".txt", true); //   open a log file in this directory

                // Each entry reads: timestamp, "==>", the description between << and >>, then the
                // error text, usually a full exception string with its stack trace.
                swLog.WriteLine(strLogLine + "  <<" + strDescription + ">>  " + strErrorMsg);//   write to the file with date/time for each log entry
                swLog.Flush();//   close the file
                swLog.Close();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns an open connection or ends the whole process. A caller never receives null or a
        /// closed connection, because each failure path calls Environment.Exit before the return.
        /// </summary>
        public OleDbConnection ADONET_OpenDB(string strMDBFile)
        {

            OleDbConnection cnn1 = null;
            
            //check whether the file exists

            DebugLog("ADONET_OpenDB started");

            try
            {
                if ((!File.Exists(strMDBFile)))
                {
                    // A missing database file ends the process with exit code 0 after logging two
                    // lines. A caller checking the exit code cannot tell this from a normal
                    // finish.
                    ErrorLog(" Error in ADONET_OpenDB: This file (strMDBFile) doesn't exist: ", strMDBFile);
                    ErrorLog(" A possible reason to this problem is that the service is not run with enough administrator user rights", String.Empty);
                    //End the app
                    System.Environment.Exit(0);
                }
            }
            catch (Exception e)
            {
                ErrorLog("Error in ADONET_OpenDB: Unhandled error in ADONET_OpenDB: ", e.ToString());
                ErrorLog("A possible reason to this problem is that the service is not run with enough administrator user rights", String.Empty);

                //End the app
                System.Environment.Exit(0);
            }

            try
            {
                // Uses the Jet 4.0 OLE DB provider, which opens .mdb files. The path goes straight
                // into the connection string.
                cnn1 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source = " + strMDBFile);
                cnn1.Open();

            }
            catch (Exception e)
            {
                ErrorLog("Error in ADONET_OpenDB: ", e.ToString());
                ErrorLog("A possible reason to this problem is that the service is not run with enough administrator user rights", String.Empty);

                // A failure to open, such as a locked or corrupt file, is logged and also ends the
                // process.
                System.Environment.Exit(0);
            }

            DebugLog("ADONET_OpenDB ended");
            // Reached only after Open succeeds, so the caller owns an open connection and must
            // pass it to ADONET_CloseDB.
            return cnn1;
        }
        
        //----------------------------------------------------------------------------------------------------------------------

        public void ADONET_CloseDB(OleDbConnection cnn1)
        {
            try
            {
                // A null or already-closed connection is handled here. Any exception is logged,
                // not thrown.
                cnn1.Close();
            }
            catch (Exception e)
            {
                ErrorLog(" ADONET_CloseDB ", e.ToString());
            }
        }

        //Add record to Log-Table ------------------------------------------------------------------------
        public bool ADONET_AddToLog(OleDbConnection cnn1, string strServerName, DateTime dDateTime, string strAppName, int iMaxLic, int iUsedLic, int iLinger, object UserGroupArray, object ComputerGroupArray)
        {
            // Records one usage snapshot. First it registers the application and server names,
            // then it returns early for the sentinel time or for applications flagged NoLog, and
            // last it inserts the row into the log table. It returns false only when NoLog stops
            // the insert, and exits the process on unexpected insert errors.
            bool Retval = false;

            OleDbCommand cmd1 = new OleDbCommand();
            bool bNoLog = false;
            bool bNewApp = false;
            bool bNewServer = false;

            string strFieldValues = String.Empty;

            cmd1.Connection = cnn1;

            //see if the record already exists in the table in which case I don't have to add the application name
            try
            {
                //Try to add new record with application name
                cmd1.CommandText = "INSERT INTO tblAppName (AppName) Values (?)";
                // One command object is reused for several statements, so its parameters must be
                // cleared before each new statement. Otherwise old positional values would shift
                // into the wrong placeholders.
                cmd1.Parameters.Clear();
                AddTextParameter(cmd1, strAppName);
                cmd1.ExecuteNonQuery();

                // Any exception from the insert, typically a duplicate name, counts as
                // "application already known". A new name is added with whatever default columns
                // the table has.
                bNewApp = true;

            }
            catch (Exception)
            {
                // Since every failure sets this false, a genuine database error also looks like an
                // existing application. The NoLog check below then runs for it.
                bNewApp = false;
            }

            // The quote doubling affects only the debug text. The SQL itself uses parameters.
            DebugLog("Dubug log (ADONET_AddToLog) bNewApp: (" + strAppName.Replace("'", "''") + ") " + bNewApp.ToString());

            try
            {
                //Try to add new record with server name
                cmd1.CommandText = "INSERT INTO tblServerNames (ServerName) Values (?)";
                cmd1.Parameters.Clear();
                AddTextParameter(cmd1, strServerName);
                cmd1.ExecuteNonQuery();

                bNewServer = true;

            }
            catch (Exception)
            {
                bNewServer = false;
            }

            // Server names get the same insert-or-ignore treatment as application names, so
            // tblServerNames fills in automatically.
            DebugLog("Dubug log (ADONET_AddToLog) bNewServer: (" + strServerName.Replace("'", "''") + ") " + bNewServer.ToString());

            //only if the feature not already existed there has to be a check whether I am required to log at all

            if (dDateTime == new DateTime(1970, 1, 1, 0, 0, 0))
            {
                // The Unix-epoch midnight sentinel means "register names only". The method returns
                // true after the two name inserts and before any NoLog check or log row.
                return true;
            }

            // A newly inserted application has just received default column values, so only
            // existing applications are checked for the NoLog flag.
            if ((!bNewApp))
            {
                try
                {
                    cmd1.CommandText = "SELECT NoLog FROM tblAppName WHERE AppName=?";
                    cmd1.Parameters.Clear();
                    AddTextParameter(cmd1, strAppName);

                    // The direct cast throws on a missing row (null) or a null column (DBNull).
                    // The catch logs that and lets the log row still be written.
                    bNoLog = (bool) cmd1.ExecuteScalar();
                    DebugLog("Dubug log (ADONET_AddToLog) bNoLog: " + bNoLog.ToString());
                    if (bNoLog)
                    {
                        // Returning false here is the one path where the method reports that
                        // nothing was logged.
                        return Retval = false;
                    }

                }
                catch (Exception eX)
                {
                    // A failed NoLog lookup does not stop logging. Execution falls through to the
                    // insert.
                    ErrorLog(" ADONET_AddToLog SELECT NoLog FROM tblAppName: ", eX.ToString());
                }
            }

            try
            {
                // Caps the maximum license count for every server except the one named LUMSERVERS.
                // For example, 40000 on any other server is stored as 32767, while LUMSERVERS
                // keeps 40000. The single & evaluates both sides, which has no side effect here.
                if (strServerName != "LUMSERVERS" & iMaxLic > 32767)
                {
                    iMaxLic = 32767;
                }

                string strSQLStringtblLog = String.Empty;

                string strFieldNames = String.Empty;

                DebugLog("Dubug log (ADONET_AddToLog) strFieldNames: " + strFieldNames);
                DebugLog("Dubug log (ADONET_AddToLog) strServerName: " + strServerName);
                DebugLog("Dubug log (ADONET_AddToLog) dDateTime: " + dDateTime);
                DebugLog("Dubug log (ADONET_AddToLog) dDateTime2: " + Strings.Format(dDateTime, "yyyy-MM-dd HH.mm"));

                DebugLog("Dubug log (ADONET_AddToLog) strAppName: " + strAppName);
                DebugLog("Dubug log (ADONET_AddToLog) iMaxLic: " + iMaxLic);
                DebugLog("Dubug log (ADONET_AddToLog) iUsedLic: " + iUsedLic);
                DebugLog("Dubug log (ADONET_AddToLog) iLinger: " + iLinger);
                DebugLog("Dubug log (ADONET_AddToLog) strFieldValues: " + strFieldValues);

                // The three integers are written directly into the SQL text, and only server name,
                // date and application name are bound as parameters. With iMaxLic 5, iUsedLic 2
                // and iLinger 0 the values list becomes (?,?,?,5,2,0).
                strSQLStringtblLog = "INSERT INTO log (ServerName,[DateTime],AppName,MaxLic,UsedLic,Linger" + strFieldNames + ") Values (?,?,?," + iMaxLic + "," + iUsedLic + "," + iLinger + strFieldValues + ")";

                DebugLog("Dubug log (ADONET_AddToLog) str1: " + strSQLStringtblLog);


                cmd1.CommandText = strSQLStringtblLog;
                cmd1.Parameters.Clear();
                // These three calls must stay in this order because they bind to the three
                // question marks by position.
                AddTextParameter(cmd1, strServerName);
                AddDateParameter(cmd1, dDateTime);
                AddTextParameter(cmd1, strAppName);
                cmd1.ExecuteNonQuery();

            }

            catch (Exception e)
            {
                ProjectData.SetProjectError(e);
                // SetProjectError fills the VisualBasic Err object from the exception so its
                // Number can be tested. Either of the two listed numbers is treated as tolerable.
                if ((Information.Err().Number == -2147467259 | Information.Err().Number == 5))
                {
                    // Retval is still false here, so this returns true. For those two error
                    // numbers the caller sees success although no row was inserted.
                    return Retval = !Retval;
                }

                ErrorLog(" Error in ADONET_AddToLog: ", e.ToString());

                DebugLog("Dubug log (ADONET_AddToLog) Error: " + e.ToString());
                // Any other insert error is logged twice and ends the process with exit code 0.
                System.Environment.Exit(0);
            }
            
            // Normal completion after the log row has been inserted.
            return Retval = true;
        }


        //----------------------------------------------------------------------------------------------------------------------

        public bool ADONET_AddDetailedUserLog(OleDbConnection cnn1, string strServerName, string strFeature, string strUserName, string strUserHost, DateTime dDateDateField, DateTime dDateLingerDate, DateTime dDateCheckedOutDate, string strLicHandle, int iMultLic)
        {
            // Inserts one detailed checkout row. Each call uses a fresh command, so no parameter
            // clearing is needed. Failures are only logged, and the method always returns true.
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;

            // The epoch sentinel in the linger date selects the statement that leaves LingerDate
            // out, so that column stays null instead of holding the sentinel.
            if (dDateLingerDate == new DateTime(1970, 1, 1, 0, 0, 0))
            {
                try
                {
                    // The license count is written straight into the SQL. The seven question marks
                    // are bound by the seven helper calls below, in order.
                    cmd1.CommandText = "INSERT INTO tblUserDetailedLog (ServerName,UserName,UserHost,AppName,DateField,CheckedOutDate,LicHandle,Licenses) Values (?,?,?,?,?,?,?," + iMultLic.ToString() + ")";
                    AddTextParameter(cmd1, strServerName);
                    AddTextParameter(cmd1, strUserName);
                    AddTextParameter(cmd1, strUserHost);
                    AddTextParameter(cmd1, strFeature);
                    AddDateParameter(cmd1, dDateDateField);
                    AddDateParameter(cmd1, dDateCheckedOutDate);
                    // The license handle arrives as a string and is parsed as an integer. Text
                    // that isn't a whole number, such as "12a" or "", is stored as null instead of
                    // failing.
                    AddIntegerParameter(cmd1, strLicHandle);
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    // This branch logs the message, the full exception and the SQL text, so the
                    // failing statement can be read from the error file.
                    ErrorLog(" Error 3 in ADONET_AddDetailedUserLog: ", e.Message);
                    ErrorLog(" Error 3 in ADONET_AddDetailedUserLog: ", e.ToString());
                    ErrorLog(" Error 3 in ADONET_AddDetailedUserLog: ", cmd1.CommandText);
                }
            }
            else
            {
                try
                {
                    // Same as above plus LingerDate, giving eight bound values before the inlined
                    // license count.
                    cmd1.CommandText = "INSERT INTO tblUserDetailedLog (ServerName,UserName,UserHost,AppName,DateField,LingerDate,CheckedOutDate,LicHandle,Licenses) Values (?,?,?,?,?,?,?,?," + iMultLic.ToString() + ")";
                    AddTextParameter(cmd1, strServerName);
                    AddTextParameter(cmd1, strUserName);
                    AddTextParameter(cmd1, strUserHost);
                    AddTextParameter(cmd1, strFeature);
                    AddDateParameter(cmd1, dDateDateField);
                    AddDateParameter(cmd1, dDateLingerDate);
                    AddDateParameter(cmd1, dDateCheckedOutDate);
                    AddIntegerParameter(cmd1, strLicHandle);

                    cmd1.ExecuteNonQuery();

                }
                catch (Exception e)
                {
                    ErrorLog(" Error 4 in ADONET_AddDetailedUserLog: ", e.ToString());
                    ErrorLog(" Error 4 in ADONET_AddDetailedUserLog: ", cmd1.CommandText);
                }
            }


         
            // Insert failures are already logged, so the result is true even when no row was
            // written.
            return true;

        }

        //----------------------------------------------------------------------------------------------------------------------

        //Verify if log has to be written; if not, return false
        public bool ADONET_LogFeature(OleDbConnection cnn1, string strAppName)
        {

            // Answers whether an application should be logged by reading its NoLog flag and
            // returning the opposite. For example, NoLog true gives false.
            OleDbCommand cmd1 = new OleDbCommand();
            bool bNoLog = false;

            cmd1.Connection = cnn1;

            try
            {
                cmd1.CommandText = "SELECT NoLog FROM tblAppName WHERE AppName=?";
                AddTextParameter(cmd1, strAppName);
                // A missing application row makes ExecuteScalar return null, and a null NoLog
                // gives DBNull. Both make the cast throw, so the catch decides the result.
                bNoLog = (bool) cmd1.ExecuteScalar();

                return !bNoLog;
            }
            catch (Exception e)
            {
                ErrorLog(" ADONET_LogFeature ", e.ToString());
                // bNoLog is still false when the cast throws, so any lookup failure, including an
                // unknown application, returns false.
                return bNoLog;
            }
        }
        
        //----------------------------------------------------------------------------------------------------------------------
        public bool ADONET_DenialNotify(OleDbConnection cnn1, string strAppName)
        {

            // Reads EmailNotificationDenials for one application and returns the opposite of the
            // stored value. The variable name is shared with the other flag readers but holds this
            // column.
            OleDbCommand cmd1 = new OleDbCommand();
            bool bNoLog = false;

            cmd1.Connection = cnn1;

            try
            {
                cmd1.CommandText = "SELECT EmailNotificationDenials FROM tblAppName WHERE AppName=?";
                AddTextParameter(cmd1, strAppName);
                bNoLog = (bool) cmd1.ExecuteScalar();

                // A stored true returns false, and a stored false returns true. A missing row or
                // null column throws in the cast and returns false from the catch.
                return !bNoLog;
            }
            catch (Exception e)
            {
                ErrorLog(" ADONET_DenialNotify: ", e.ToString());
                return bNoLog;
            }
        }
        //----------------------------------------------------------------------------------------------------------------------
        public bool ADONET_ServerPing(OleDbConnection cnn1, string strServerName)
        {
            // Reads EmailNotificationPing for one server by exact name match and returns the
            // opposite of the stored value. Lookup failures, including an unknown server, return
            // false.
            OleDbCommand cmd1 = new OleDbCommand();
            bool bNoLog = false;

            cmd1.Connection = cnn1;

            try
            {
                cmd1.CommandText = "SELECT EmailNotificationPing FROM tblServerNames WHERE ServerName=?";
                AddTextParameter(cmd1, strServerName);
                bNoLog = (bool) cmd1.ExecuteScalar();

                return !bNoLog;
            }
            catch (Exception e)
            {
                ErrorLog(" ADONET_ServerPing: ", e.ToString());
                return bNoLog;
            }
        }



        public bool ADONET_AddDeniedUserLog(OleDbConnection cnn1, string strUserName, string strUserHost, string strFeature, DateTime dFirstDenial, DateTime dLastDenial, DateTime dOUT, int iDenied)
        {
            // Adds one row to tblDeniedUserLog. The OUT column gets a fixed literal, and the five
            // other values are bound in the order of the question marks.
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;

            //OUT is 1.1.2001 if not set

            try
            {
                // The # delimiters form a Jet date literal, so OUT always receives the same
                // constant date. The denial count is written directly into the SQL.
                cmd1.CommandText = "INSERT INTO tblDeniedUserLog (UserName,HostName,AppName,FirstDenial,LastDenial,OUT,Denials) Values (?,?,?,?,?,#2001-01-01 00:00:00.000#," + iDenied.ToString() + ")";
                AddTextParameter(cmd1, strUserName);
                AddTextParameter(cmd1, strUserHost);
                AddTextParameter(cmd1, strFeature);
                AddDateParameter(cmd1, dFirstDenial);
                AddDateParameter(cmd1, dLastDenial);
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                ErrorLog(" Error 3 in ADONET_AddDeniedUserLog: ", e.ToString());
                ErrorLog(" Error 3 in ADONET_AddDeniedUserLog: ", cmd1.CommandText);
            }


            // Always true. An insert failure appears only in the error file.
            return true;

        }
        //----------------------------------------------------------------------------------------------------------------------
        //Create tables
        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_create_tblDeniedUserLog(OleDbConnection cnn1)
        {
            OleDbCommand cmd1 = new OleDbCommand();

            // Creates the denial table with no index. If the table already exists, the CREATE
            // fails and is logged, which makes repeated calls harmless apart from the log lines.
            cmd1.Connection = cnn1;

            try
            {
                cmd1.CommandText = "CREATE TABLE tblDeniedUserLog (UserName nvarchar(255) WITH COMPRESSION, HostName nvarchar(255) WITH COMPRESSION, AppName nvarchar(255) WITH COMPRESSION, FirstDenial date, LastDenial date, OUT date, Denials INTEGER)";
                cmd1.ExecuteNonQuery();


            }
            catch (Exception e)
            {
                ErrorLog(" ADO_create_tblDeniedUserLog: ", e.ToString());
                ErrorLog(" ADO_create_tblDeniedUserLog: ", cmd1.CommandText);
            }


        }

        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_create_tblPingedHosts(OleDbConnection cnn1)
        {
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;

            try
            {
                // WITH COMPRESSION turns on Jet Unicode compression for the text columns. The
                // table has no index, so duplicate rows are accepted.
                cmd1.CommandText = "CREATE TABLE tblPingedHosts (ServerName nvarchar(255) WITH COMPRESSION, UserName nvarchar(255) WITH COMPRESSION, UserHost nvarchar(255) WITH COMPRESSION, AppName nvarchar(255) WITH COMPRESSION, CheckedOutDate date, LingerDate date, LicHandle INTEGER, PingDate date, PingResult nvarchar(255) WITH COMPRESSION)";
                cmd1.ExecuteNonQuery();


            }
            catch (Exception e)
            {
                ErrorLog(" ADO_create_tblPingedHosts: ", e.ToString());
                ErrorLog(" ADO_create_tblPingedHosts: ", cmd1.CommandText);
            }


        }


        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_create_tblHostDetails(OleDbConnection cnn1)
        {
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;

            try
            {
                // The table and its primary index are created in one try block. If the CREATE
                // TABLE fails, for example because the table exists, the index statement is
                // skipped.
                cmd1.CommandText = "CREATE TABLE tblHostDetails (HostName nvarchar(255) WITH COMPRESSION,HostDescription1 nvarchar(255) WITH COMPRESSION,HostDescription2 nvarchar(255) WITH COMPRESSION)";
                cmd1.ExecuteNonQuery();

                // WITH PRIMARY makes HostName the primary key, so later inserts of an existing
                // host name are rejected.
                cmd1.CommandText = "CREATE INDEX PrimaryKey ON tblHostDetails (HostName) WITH PRIMARY";
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                ErrorLog(" ADO_create_tblHostDetails: ", e.ToString());
                ErrorLog(" ADO_create_tblHostDetails: ", cmd1.CommandText);
            }


        }

        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_create_tblUserDetails(OleDbConnection cnn1)
        {
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;

            try
            {
                cmd1.CommandText = "CREATE TABLE tblUserDetails (UserName nvarchar(255) WITH COMPRESSION,UserDescription1 nvarchar(255) WITH COMPRESSION,UserDescription2 nvarchar(255) WITH COMPRESSION,UserDescription3 nvarchar(255) WITH COMPRESSION)";
                cmd1.ExecuteNonQuery();

                // UserName becomes the primary key. As with the host table, this step runs only
                // when the table was newly created in the same call.
                cmd1.CommandText = "CREATE INDEX PrimaryKey ON tblUserDetails (UserName) WITH PRIMARY";
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                ErrorLog(" ADO_create_tblUserDetails: ", e.ToString());
                ErrorLog(" ADO_create_tblUserDetails: ", cmd1.CommandText);
            }


        }

        //----------------------------------------------------------------------------------------------------------------------

        public bool ADONET_AddTo_tblPingedHosts(OleDbConnection cnn1, string strServerName, string strFeature, string strUserName, string strUserHost, DateTime dDateCheckedOutDate, DateTime dDateLingerDate, int iLicHandle, DateTime dDatePingDate, string strPingResult)
        {
            // Inserts one ping result row. Unlike the other insert methods, it reports failure to
            // the caller by returning false.
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;


            try
            {
                string strSQLString = null;


                // LicHandle is written into the SQL text, so the eight question marks line up with
                // the eight helper calls below: four texts, three dates, then the ping result
                // text.
                strSQLString = "INSERT INTO tblPingedHosts (ServerName,UserName,UserHost,AppName,CheckedOutDate,LingerDate,LicHandle,PingDate,PingResult) Values (?,?,?,?,?,?," + iLicHandle + ",?,?)";

                cmd1.CommandText = strSQLString;
                AddTextParameter(cmd1, strServerName);
                AddTextParameter(cmd1, strUserName);
                AddTextParameter(cmd1, strUserHost);
                AddTextParameter(cmd1, strFeature);
                AddDateParameter(cmd1, dDateCheckedOutDate);
                AddDateParameter(cmd1, dDateLingerDate);
                AddDateParameter(cmd1, dDatePingDate);
                AddTextParameter(cmd1, strPingResult);
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADONET_AddTo_tblPingedHosts: ", e.ToString());
                DebugLog("Dubug log (ADONET_AddTo_tblPingedHosts) Error: " + e.ToString());
                // Failure is logged to both files, and the debug copy appears only when detailed
                // logging is on.
                return false;
            }

            return true;


        }

        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_create_tblUserCompleteDetailedLog(OleDbConnection cnn1)
        {
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;

            try
            {
                cmd1.CommandText = "CREATE TABLE tblUserCompleteDetailedLog (ServerName nvarchar(255) WITH COMPRESSION, UserName nvarchar(255) WITH COMPRESSION, UserHost nvarchar(255) WITH COMPRESSION, AppName nvarchar(255) WITH COMPRESSION, DateField date, LingerDate date, CheckedOutDate date, LicHandle INTEGER, Licenses INTEGER)";
                cmd1.ExecuteNonQuery();

                // The primary index spans seven columns, so a second row with the same date,
                // server, user, host, application, checkout date and handle is rejected.
                // PutCompleteDetailedLog relies on this to skip repeats.
                cmd1.CommandText = "CREATE INDEX defindex ON tblUserCompleteDetailedLog (DateField, ServerName, UserName, UserHost, AppName, CheckedOutDate,LicHandle) WITH PRIMARY";
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_create_tblUserCompleteDetailedLog: ", e.ToString());

            }

        }

        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_create_tblUserDetailedLog(OleDbConnection cnn1)
        {
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;

            try
            {
                // On a fresh database both statements succeed and the catch below never runs.
                cmd1.CommandText = "CREATE TABLE tblUserDetailedLog (ServerName nvarchar(255) WITH COMPRESSION, UserName nvarchar(255) WITH COMPRESSION, UserHost nvarchar(255) WITH COMPRESSION, AppName nvarchar(255) WITH COMPRESSION, DateField date, LingerDate date, CheckedOutDate date, LicHandle INTEGER, Licenses INTEGER)";
                cmd1.ExecuteNonQuery();

                cmd1.CommandText = "CREATE INDEX defindex ON tblUserDetailedLog (DateField, ServerName, UserName, UserHost, AppName, CheckedOutDate,LicHandle) WITH PRIMARY";
                cmd1.ExecuteNonQuery();
            }
            catch
            {
                // Any failure of the create, usually an existing table, is taken as an older
                // schema to upgrade. The original exception is not logged.
                try
                {
                    try
                    {
                        // Each column is added in its own try, so an already existing LicHandle
                        // doesn't stop the Licenses column from being added.
                        cmd1.CommandText = "ALTER TABLE tblUserDetailedLog ADD COLUMN LicHandle INTEGER";
                        cmd1.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        ErrorLog(" Error in ADO_create_tblUserDetailedLog: ", e.ToString());
                        ErrorLog(" Error in ADO_create_tblUserDetailedLog: ", cmd1.CommandText);
                    }

                    try
                    {
                        cmd1.CommandText = "ALTER TABLE tblUserDetailedLog ADD COLUMN Licenses INTEGER";
                        cmd1.ExecuteNonQuery();
                    }
                    catch (Exception e)
                    {
                        ErrorLog(" Error in ADO_create_tblUserDetailedLog: ", e.ToString());
                        ErrorLog(" Error in ADO_create_tblUserDetailedLog: ", cmd1.CommandText);
                    }

                    // The old index is dropped and rebuilt so that it includes LicHandle. If the
                    // drop fails, the outer catch logs it and the rebuild is skipped.
                    cmd1.CommandText = "DROP INDEX defindex ON tblUserDetailedLog";
                    cmd1.ExecuteNonQuery();

                    // Must run after the ALTERs above, because the index names LicHandle. If the
                    // column add failed, this statement fails too.
                    cmd1.CommandText = "CREATE INDEX defindex ON tblUserDetailedLog (DateField, ServerName, UserName, UserHost, AppName, CheckedOutDate,LicHandle) WITH PRIMARY";
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    ErrorLog(" Error in ADO_create_tblUserDetailedLog: ", e.ToString());
                    ErrorLog(" Error in ADO_create_tblUserDetailedLog: ", cmd1.CommandText);

                }
            }

        }
        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_create_tblUserDetailedLogPrev(OleDbConnection cnn1)
        {
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;


            try
            {
                // The table is created without any index, so PutLogTablePrev can store repeated
                // rows.
                cmd1.CommandText = "CREATE TABLE tblUserDetailedLogPrev (ServerName nvarchar(255) WITH COMPRESSION, UserName nvarchar(255) WITH COMPRESSION, UserHost nvarchar(255) WITH COMPRESSION, AppName nvarchar(255) WITH COMPRESSION, DateField date, LingerDate date, CheckedOutDate date, LicHandle INTEGER, Licenses INTEGER, CheckedOutDateOrg date, LicenseSystem nvarchar(255) WITH COMPRESSION)";
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_create_tblUserDetailedLogPrev: ", e.ToString());
                ErrorLog(" Error in ADO_create_tblUserDetailedLogPrev: ", cmd1.CommandText);

                try
                {
                    // Runs only when the create fails. It adds the newest column to an older
                    // table, so GetLogTablePrev can read LicenseSystem afterwards.
                    cmd1.CommandText = "ALTER TABLE tblUserDetailedLogPrev ADD LicenseSystem nvarchar(255) WITH COMPRESSION";
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception eX)
                {
                    ErrorLog(" Error in ADO_create_tblUserDetailedLogPrev 1: ", eX.ToString());
                    ErrorLog(" Error in ADO_create_tblUserDetailedLogPrev 1: ", cmd1.CommandText);
                }

            }


        }

        //----------------------------------------------------------------------------------------------------------------------

        //Read tblUserDetailedLogPrev table into a LogTable

        public DataTable GetLogTablePrev(string strMDBFile, OleDbConnection cnn1)
        {
            // Loads every row of tblUserDetailedLogPrev into a new DataTable. Any failure, such as
            // a missing column in an un-upgraded table, returns null, so callers must check for
            // null.
            try
            {
                // Columns added without a type are strings. Integer values read into them, such as
                // Licenses, are stored as text, and AddIntegerParameter later parses them back.
                DataTable dtLogTable = new DataTable("LogTable");

                dtLogTable.Columns.Add("PortAtServer");
                dtLogTable.Columns.Add("Server");
                dtLogTable.Columns.Add("Port");
                dtLogTable.Columns.Add("UserName");
                dtLogTable.Columns.Add("UserHost");
                dtLogTable.Columns.Add("Display");
                dtLogTable.Columns.Add("Feature");
                // Type.GetType with the full type name returns the framework type, so these
                // columns hold typed DateTime and Int32 values.
                dtLogTable.Columns.Add("SnapShotDate", Type.GetType("System.DateTime"));
                dtLogTable.Columns.Add("LingerDate", Type.GetType("System.DateTime"));
                dtLogTable.Columns.Add("CheckedOutDate", Type.GetType("System.DateTime"));
                dtLogTable.Columns.Add("LicHandle", Type.GetType("System.Int32"));
                dtLogTable.Columns.Add("Reserved");
                dtLogTable.Columns.Add("LicenseType");
                dtLogTable.Columns.Add("Licenses");
                dtLogTable.Columns.Add("CheckedOutDateOrg", Type.GetType("System.DateTime"));
                dtLogTable.Columns.Add("LicenseSystem");

                OleDbCommand cmd1 = new OleDbCommand();
                OleDbDataReader dbReader = default(OleDbDataReader);
                cmd1.Connection = cnn1;
                cmd1.CommandText = "SELECT * FROM tblUserDetailedLogPrev";
                // SELECT * with name-based reads below means column order in the database doesn't
                // matter, but each named column must exist.
                dbReader = cmd1.ExecuteReader();
                DataRow tmpDataRow = null;


                while (dbReader.Read())
                {
                    tmpDataRow = dtLogTable.NewRow();
                    // Columns with no matching database field get empty strings. Reserved is never
                    // assigned and stays DBNull.
                    tmpDataRow["PortAtServer"] = String.Empty;

                    tmpDataRow["Port"] = String.Empty;
                    tmpDataRow["Server"] = dbReader["ServerName"];
                    tmpDataRow["Feature"] = dbReader["AppName"];
                    tmpDataRow["SnapShotDate"] = dbReader["DateField"];


                    tmpDataRow["UserName"] = dbReader["UserName"];
                    tmpDataRow["UserHost"] = dbReader["UserHost"];

                    tmpDataRow["Display"] = String.Empty;

                    tmpDataRow["CheckedOutDate"] = dbReader["CheckedOutDate"];
                    tmpDataRow["LingerDate"] = dbReader["LingerDate"];
                    // Database nulls come through as DBNull, which the typed columns accept. A
                    // LingerDate left null by an insert therefore stays DBNull here.
                    tmpDataRow["LicHandle"] = dbReader["LicHandle"];
                    tmpDataRow["LicenseType"] = String.Empty;
                    tmpDataRow["Licenses"] = dbReader["Licenses"];
                    tmpDataRow["CheckedOutDateOrg"] = dbReader["CheckedOutDateOrg"];
                    // This field exists only after ADO_create_tblUserDetailedLogPrev has run its
                    // upgrade step. Without it the indexer throws and the method returns null.
                    tmpDataRow["LicenseSystem"] = dbReader["LicenseSystem"];

                    dtLogTable.Rows.Add(tmpDataRow);


                }

                // The reader has to be closed before the same connection can run another command.
                dbReader.Close();

                return dtLogTable;
            }
            catch (Exception e)
            {
                ErrorLog(" Error in GetLogTablePrev: ", e.ToString());
                // Returning null means a read error. An empty table instead returns an empty
                // DataTable.
                return null;
            }
        }

        //----------------------------------------------------------------------------------------------------------------------

        //'PutLogTablePrev to tblUserDetailedLogPrev table
        public object PutLogTablePrev(string strMDBFile, OleDbConnection cnn1, DataTable dtLogTable)
        {
            // Replaces the whole content of tblUserDetailedLogPrev with the given rows. It deletes
            // first and then inserts row by row, so a failed row is logged and simply missing
            // afterwards.
            OleDbCommand cmd1 = new OleDbCommand();
            cmd1.Connection = cnn1;

            try
            {
                // All old rows are deleted before any insert. If dtLogTable is null, the loop
                // throws, the outer catch logs it, and the table is left empty.
                cmd1.CommandText = "DELETE * FROM tblUserDetailedLogPrev";
                cmd1.ExecuteNonQuery();


                int f = 0;
                // Rows are processed in order, each as its own insert without a transaction.
                for (f = 0; f <= dtLogTable.Rows.Count - 1; f++)
                {
                    // The row is treated as having no linger date when LingerDate is DBNull or
                    // equals the epoch sentinel. The && guard keeps Convert.ToDateTime away from
                    // DBNull, because the single | evaluates both sides.
                    if ((dtLogTable.Rows[f]["LingerDate"] == DBNull.Value | (!(dtLogTable.Rows[f]["LingerDate"] == DBNull.Value) && Convert.ToDateTime(dtLogTable.Rows[f]["LingerDate"]) == new DateTime(1970, 1, 1, 0, 0, 0))))
                    {
                        //We are using license inventory
                        try
                        {
                            // This variant leaves out LingerDate so the column stays null. Ten
                            // values are bound in the order of the question marks.
                            cmd1.CommandText = "INSERT INTO tblUserDetailedLogPrev (ServerName,UserName,UserHost,AppName,DateField,CheckedOutDate,LicHandle,Licenses,CheckedOutDateOrg,LicenseSystem) Values (?,?,?,?,?,?,?,?,?,?)";
                            cmd1.Parameters.Clear();
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["Server"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["UserName"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["UserHost"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["Feature"].ToString());
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["SnapShotDate"]);
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["CheckedOutDate"]);
                            // LicHandle is an Int32 column, while Licenses is a string column.
                            // AddIntegerParameter parses either, and a value like "" becomes null.
                            AddIntegerParameter(cmd1, dtLogTable.Rows[f]["LicHandle"]);
                            AddIntegerParameter(cmd1, dtLogTable.Rows[f]["Licenses"]);
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["CheckedOutDateOrg"]);
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["LicenseSystem"].ToString());
                            cmd1.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            ErrorLog(" Error in PutLogTablePrev 2: ", e.ToString());
                            ErrorLog(" Error in PutLogTablePrev 2: ", cmd1.CommandText);

                        }

                    }
                    else
                    {
                        //We are using FlexNet Lic Manager
                        try
                        {
                            // Eleven bound values, with LingerDate in sixth position, must follow
                            // the column list exactly.
                            cmd1.CommandText = "INSERT INTO tblUserDetailedLogPrev (ServerName,UserName,UserHost,AppName,DateField,LingerDate,CheckedOutDate,LicHandle,Licenses,CheckedOutDateOrg,LicenseSystem) Values (?,?,?,?,?,?,?,?,?,?,?)";
                            cmd1.Parameters.Clear();
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["Server"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["UserName"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["UserHost"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["Feature"].ToString());
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["SnapShotDate"]);
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["LingerDate"]);
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["CheckedOutDate"]);
                            AddIntegerParameter(cmd1, dtLogTable.Rows[f]["LicHandle"]);
                            AddIntegerParameter(cmd1, dtLogTable.Rows[f]["Licenses"]);
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["CheckedOutDateOrg"]);
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["LicenseSystem"].ToString());
                            cmd1.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            ErrorLog(" Error in PutLogTablePrev 1: ", e.ToString());
                            ErrorLog(" Error in PutLogTablePrev 1: ", cmd1.CommandText);


                        }

                    }

                }

            }
            catch (Exception e)
            {
                // Reached only for failures outside a single row's insert, such as the DELETE or a
                // null table.
                ErrorLog(" Error in PutLogTablePrev 3: ", e.ToString());
            }

            // Always returns an empty string. Success or failure is visible only in the error
            // file.
            return "";
        }

        //----------------------------------------------------------------------------------------------------------------------

        public object PutCompleteDetailedLog(string strMDBFile, OleDbConnection cnn1, DataTable dtLogTable)
        {
            // Appends the given rows to tblUserCompleteDetailedLog without deleting anything. Rows
            // matching an existing primary-index key are rejected, logged, and skipped.
            OleDbCommand cmd1 = new OleDbCommand();
            cmd1.Connection = cnn1;


            try
            {

                int f = 0;
                // Each row is inserted separately, so earlier rows stay even if a later one fails.
                for (f = 0; f <= dtLogTable.Rows.Count - 1; f++)
                {
                    // Uses the same no-linger test as PutLogTablePrev, with DBNull or the epoch
                    // sentinel. Such rows leave LingerDate null.
                    if ((dtLogTable.Rows[f]["LingerDate"] == DBNull.Value | (!(dtLogTable.Rows[f]["LingerDate"] == DBNull.Value) && Convert.ToDateTime(dtLogTable.Rows[f]["LingerDate"]) == new DateTime(1970, 1, 1, 0, 0, 0))))
                    {

                        //We are using license inventory
                        try
                        {
                            // Unlike the Prev table, this one has no CheckedOutDateOrg or
                            // LicenseSystem columns, so those DataTable fields are not written.
                            cmd1.CommandText = "INSERT INTO tblUserCompleteDetailedLog (ServerName,UserName,UserHost,AppName,DateField,CheckedOutDate,LicHandle,Licenses) Values (?,?,?,?,?,?,?,?)";
                            cmd1.Parameters.Clear();
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["Server"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["UserName"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["UserHost"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["Feature"].ToString());
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["SnapShotDate"]);
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["CheckedOutDate"]);
                            AddIntegerParameter(cmd1, dtLogTable.Rows[f]["LicHandle"]);
                            AddIntegerParameter(cmd1, dtLogTable.Rows[f]["Licenses"]);
                            cmd1.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            ErrorLog(" Error in CompleteDetailedLog 2: ", e.ToString());
                            ErrorLog(" Error in CompleteDetailedLog 2: ", cmd1.CommandText);
                        }

                    }
                    else
                    {
                        //We are using FlexNet Lic Manager
                        try
                        {

                            cmd1.CommandText = "INSERT INTO tblUserCompleteDetailedLog (ServerName,UserName,UserHost,AppName,DateField,LingerDate,CheckedOutDate,LicHandle,Licenses) Values (?,?,?,?,?,?,?,?,?)";
                            cmd1.Parameters.Clear();
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["Server"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["UserName"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["UserHost"].ToString());
                            AddTextParameter(cmd1, dtLogTable.Rows[f]["Feature"].ToString());
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["SnapShotDate"]);
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["LingerDate"]);
                            AddDateParameter(cmd1, dtLogTable.Rows[f]["CheckedOutDate"]);
                            AddIntegerParameter(cmd1, dtLogTable.Rows[f]["LicHandle"]);
                            AddIntegerParameter(cmd1, dtLogTable.Rows[f]["Licenses"]);
                            cmd1.ExecuteNonQuery();
                        }
                        catch (Exception e)
                        {
                            ErrorLog(" Error in CompleteDetailedLog 1: ", e.ToString());
                            ErrorLog(" Error in CompleteDetailedLog 1: ", cmd1.CommandText);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only a failure outside the per-row inserts lands here, such as a null table. The
                // method still returns an empty string.
                ErrorLog(" Error in CompleteDetailedLog 3: ", e.ToString());
            }

            return "";
        }

        //----------------------------------------------------------------------------------------------------------------------

        //----------------------------------------------------------------------------------------------------------------------
        //This is for upgrading databases with a new column statement. .Execute fails when the column alread exists and continues
        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_AppendTo_tblAppName(OleDbConnection cnn1)
        {
            // Adds six columns to tblAppName, each in its own try. On an already upgraded database
            // every statement fails and is logged, and the others still run.
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;


            try
            {
                //EmailNotificationLicensesMax
                cmd1.CommandText = "ALTER TABLE tblAppName ADD COLUMN EmailNotificationLicensesMax INTEGER";
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblAppName 1: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblAppName 1: ", cmd1.CommandText);
            }


            try
            {
                //EmailNotificationDenials
                cmd1.CommandText = "ALTER TABLE tblAppName ADD COLUMN EmailNotificationDenials YESNO";
                // YESNO is the Jet boolean type. ADONET_DenialNotify reads this column.
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblAppName 2: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblAppName 2: ", cmd1.CommandText);

            }


            try
            {
                // AppGroup
                cmd1.CommandText = "ALTER TABLE tblAppName ADD COLUMN AppGroup nvarchar(255) WITH COMPRESSION";
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblAppName 3: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblAppName 3: ", cmd1.CommandText);
            }


            try
            {
                //Max License Count
                cmd1.CommandText = "ALTER TABLE tblAppName ADD COLUMN MaxLic INTEGER";
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblAppName 4: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblAppName 4: ", cmd1.CommandText);
            }


            try
            {
                //Pricing factor
                cmd1.CommandText = "ALTER TABLE tblAppName ADD COLUMN PriceFactorPerHour REAL";
                // REAL is a single-precision floating-point column.
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblAppName 5: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblAppName 5: ", cmd1.CommandText);
            }

            try
            {
                //Monitor - for SPLM
                cmd1.CommandText = "ALTER TABLE tblAppName ADD COLUMN Monitor YESNO";
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblAppName 6: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblAppName 6: ", cmd1.CommandText);
            }

        }

        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_AppendTo_tblServerNames(OleDbConnection cnn1)
        {
            // Upgrades tblServerNames column by column. Existing columns produce logged failures,
            // not exceptions.
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;


            try
            {
                // The three ALTERs don't depend on each other, so their order doesn't matter.
                cmd1.CommandText = "ALTER TABLE tblServerNames ADD COLUMN ServerGroup nvarchar(255) WITH COMPRESSION";
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {

                ErrorLog(" Error in ADO_AppendTo_tblServerNames 1: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblServerNames 1: ", cmd1.CommandText);
            }


            try
            {
                cmd1.CommandText = "ALTER TABLE tblServerNames ADD COLUMN MaxLic INTEGER";
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblServerNames 2: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblServerNames 2: ", cmd1.CommandText);
            }


            try
            {
                // ADONET_ServerPing reads this flag.
                cmd1.CommandText = "ALTER TABLE tblServerNames ADD COLUMN EmailNotificationPing YESNO";
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblServerNames 3: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblServerNames 3: ", cmd1.CommandText);
            }
        }

        //----------------------------------------------------------------------------------------------------------------------

        public void ADO_AppendTo_tblGroups(OleDbConnection cnn1)
        {
            // A single idempotent ALTER. A second run fails with an already-existing column and is
            // only logged.
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;


            try
            {
                cmd1.CommandText = "ALTER TABLE tblGroups ADD COLUMN MaxLic INTEGER";
                cmd1.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_AppendTo_tblGroups: ", e.ToString());
                ErrorLog(" Error in ADO_AppendTo_tblGroups: ", cmd1.CommandText);
            }
        }

        //----------------------------------------------------------------------------------------------------------------------



        public string featuredescription(OleDbConnection cnn1, string strFeature)
        {
            try
            {

                // Returns an application's Description, or the application name itself when there
                // is no description or any lookup fails.
                OleDbCommand cmd1 = new OleDbCommand();

                //Return the description. If there is not a description, return the AppName
                object strDescription = null;

                cmd1.Connection = cnn1;

                //We need to check whether the app exists. If not the returned value is nothing and errors will occure
                try
                {
                    // The insert makes sure a row exists, so the SELECT below finds one. For a
                    // known application it fails as a duplicate, and that failure is written to
                    // the error log on every call.
                    cmd1.CommandText = "INSERT INTO tblAppName (AppName) Values (?)";
                    cmd1.Parameters.Clear();
                    AddTextParameter(cmd1, strFeature);
                    cmd1.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    ErrorLog(" Error in featuredescription: ", e.ToString());
                    ErrorLog(" Error in featuredescription: ", cmd1.CommandText);
                }

                cmd1.Connection = cnn1;

                // The command is reused, so its parameters are cleared before the name is bound
                // again for the lookup.
                cmd1.CommandText = "SELECT Description FROM tblAppName WHERE AppName=?";
                cmd1.Parameters.Clear();
                AddTextParameter(cmd1, strFeature);

                strDescription = cmd1.ExecuteScalar();

                try
                {
                    // ExecuteScalar gives null when no row matches and DBNull when Description is
                    // empty in the database. Both fall back to the feature name.
                    if (strDescription == null || strDescription == DBNull.Value)
                    {
                        return strFeature;

                    }
                    else
                    {
                        return strDescription.ToString();
                    }

                }
                catch
                {
                    return strFeature;

                }
            }
            catch (Exception e)
            {
                ErrorLog(" Error in featuredescription: ", e.ToString());
                // Any failure outside the inner blocks, such as the SELECT itself, still returns
                // the feature name, so the caller always gets a string.
                return strFeature;
            }

        }

        // 'create tblLingerLog -----------------------------------------------------------
        public void ADO_createLingerTable(OleDbConnection cnn1)
        {
            OleDbCommand cmd1 = new OleDbCommand();

            cmd1.Connection = cnn1;

            try
            {
                cmd1.CommandText = "CREATE TABLE tblLingerLog (UserName nvarchar(255) WITH COMPRESSION, UserHost nvarchar(255) WITH COMPRESSION, AppName nvarchar(255) WITH COMPRESSION, DateFieldFrom date, DateFieldTo date)";
                cmd1.ExecuteNonQuery();

                // The primary index on user, host, application and start date rejects a second
                // linger interval with the same start for the same user, host and application.
                cmd1.CommandText = "CREATE INDEX defindex ON tblLingerLog (UserName, UserHost, AppName, DateFieldFrom) WITH PRIMARY";
                cmd1.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                ErrorLog(" Error in ADO_createLingerTable: ", e.ToString());
                ErrorLog(" Error in ADO_createLingerTable: ", cmd1.CommandText);
            }
        }

        //----------------------------------------------------------------------------------------------------------------------
        //Parameter helpers
        //----------------------------------------------------------------------------------------------------------------------

        private static void AddTextParameter(OleDbCommand cmd1, string strValue)
        {
            // OLE DB binds parameters by position, not by name. The "@p" plus running count only
            // keeps names unique. A null string is stored as database null, while an empty string
            // stays empty.
            cmd1.Parameters.Add("@p" + cmd1.Parameters.Count, OleDbType.VarWChar).Value = (strValue == null) ? (object)DBNull.Value : strValue;
        }

        //Dates are stored to the minute
        private static void AddDateParameter(OleDbCommand cmd1, object oDate)
        {
            // Starts as DBNull, so a null argument or DBNull gives a null database date.
            object oValue = DBNull.Value;

            if (oDate is DateTime)
            {
                DateTime dDate = (DateTime)oDate;
                // Seconds and smaller units are dropped, so a time of 14:37:52 is stored as
                // 14:37:00. Values that differ only in seconds then match the same primary-index
                // key.
                oValue = new DateTime(dDate.Year, dDate.Month, dDate.Day, dDate.Hour, dDate.Minute, 0);
            }
            else if (oDate != null && oDate != DBNull.Value)
            {
                // Values that are not DateTime, such as a date string, are passed through
                // unchanged for the provider to convert. A string it can't convert fails the
                // insert.
                oValue = oDate;
            }

            cmd1.Parameters.Add("@p" + cmd1.Parameters.Count, OleDbType.Date).Value = oValue;
        }

        /// <summary>
        /// Converts an object to an integer parameter by parsing its text, which handles both Int32
        /// values and numeric strings from untyped DataTable columns.
        /// </summary>
        private static void AddIntegerParameter(OleDbCommand cmd1, object oNumber)
        {
            object oValue = DBNull.Value;
            int iValue;

            // int.TryParse accepts only whole numbers in the Int32 range. For example, "7" gives
            // 7, while "7.5", "" or a value above Int32.MaxValue gives null.
            if (oNumber != null && oNumber != DBNull.Value && int.TryParse(oNumber.ToString(), out iValue))
            {
                oValue = iValue;
            }

            cmd1.Parameters.Add("@p" + cmd1.Parameters.Count, OleDbType.Integer).Value = oValue;
        }
    }
}
