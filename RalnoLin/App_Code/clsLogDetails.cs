/*
 * Reads comma-separated log files listed in a DataTable and condenses lines whose first field
 * contains "11" into rows of a shared static table, one row per run of neighbouring matching
 * lines. Flexdebug drives the work. For each file it uses a registry key to remember how many
 * lines it has already processed, so a later call reads only lines added since. It then groups
 * neighbours that share fields 6, 8 and 9 and whose field 2 values lie within 60 of each other,
 * and hands each group to SaveOutput2DataTable. fillDataTable builds input rows of the kind
 * Flexdebug reads, and ErrorLog appends failures to a daily text file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace RalnoLin.App_Code
{
    public class clsLogDetails
    {
        /// <summary>
        /// Shared output of Flexdebug. SaveOutput2DataTable adds its columns on first use, and
        /// nothing in this class clears it, so rows from every call build up.
        /// </summary>
        public static DataTable dtDeniedUserLog = new DataTable();

        /// <summary>
        /// GetFirstDeniel sets this field and globalenddataTime from the date fields of the last
        /// pair whose field 2 gap fell within 0 to 60. Nothing in this class reads either field.
        /// </summary>
        public static DateTime globalstartdataTime = default;

        public static DateTime globalenddataTime = default;

        /// <summary>
        /// Read mode chosen in Flexdebug: 1 means process the whole file, 2 means process only the
        /// lines after the stored count. Because it is static, it keeps its last value when the
        /// registry key is missing.
        /// </summary>
        public static int globalDenielLogLength = 0;

        public static List<Testing> listAll = new List<Testing>();

        public clsLogDetails()
        {
        }

        /// <summary>
        /// Adds one row describing a log file to dtinput and returns that same table. If the
        /// CompletedLog column is absent, it first adds all seven columns. Flexdebug reads the
        /// FullPath column of rows like these.
        /// </summary>
        public DataTable fillDataTable(bool CompleteLog, string Fullpath, double TimeZone, long LastRowId, string LastRowString, long iFileSize, string FirstRowString, DataTable dtinput)
        {
            if (!dtinput.Columns.Contains("CompletedLog"))
            {
                dtinput.Columns.Add("CompletedLog", typeof(bool));
                dtinput.Columns.Add("FullPath", typeof(string));
                dtinput.Columns.Add("TimeZone", typeof(double));
                dtinput.Columns.Add("LastRowId", typeof(long));
                dtinput.Columns.Add("LastRowString", typeof(string));
                dtinput.Columns.Add("FileSize", typeof(long));
                dtinput.Columns.Add("FirstRowString", typeof(string));
            }

            // A null path or last-row text is stored as an empty string, while FirstRowString is
            // stored as given.
            dtinput.Rows.Add(CompleteLog, Fullpath ?? "", TimeZone, LastRowId, LastRowString ?? "", iFileSize,
                FirstRowString);

            return dtinput;
        }

        /// <summary>
        /// Processes the file named in each input row and returns dtDeniedUserLog. Each row has its
        /// own try block and reports through ErrorLog, so one bad file does not stop the others.
        /// </summary>
        public DataTable Flexdebug(DataTable dtInput)
        {
            List<string> strNewLines = new List<string>();
            int count = dtInput.Rows.Count;
            for (int index1 = 0; index1 < count; ++index1)
            {
                var strlist = new List<string>();
                try
                {
                    string path = dtInput.Rows[index1]["FullPath"].ToString();
                    if (File.Exists(path))
                    {
                        try
                        {
                            int iLinesRead = 0;
                            int iLineCount = 0;
                            string[] strLines = File.ReadAllLines(path);
                            iLineCount = strLines.Length;
                            // The registry view matches the bitness of the OS, so a 32-bit process
                            // still reads the 64-bit hive.
                            using (RegistryKey registryKey =
                                   RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                       Environment.Is64BitOperatingSystem
                                           ? RegistryView.Registry64
                                           : RegistryView.Registry32))
                            {
                                // OpenSubKey returns a read-only key, so every write below reopens
                                // the same path with CreateSubKey, which opens the existing key
                                // for writing.
                                RegistryKey getRegistryKey =
                                    registryKey.OpenSubKey(
                                        "SOFTWARE\\FENROTOR World\\FENROTOR FlexReport SPLM Client\\SPLM\\SPLMFilePath");
                                if (getRegistryKey != null)
                                {
                                    string strFilePath = Convert.ToString(getRegistryKey.GetValue("strFilePath"));
                                    // No count or file name is stored yet: record the current line
                                    // count and file, then process every line.
                                    if (string.IsNullOrEmpty(Convert.ToString(getRegistryKey.GetValue("DenielCount"))) &&
                                        string.IsNullOrEmpty(Convert.ToString(getRegistryKey.GetValue("DenielFileName"))))
                                    {
                                        RegistryKey registrySubKey =
                                            registryKey.CreateSubKey(
                                                "SOFTWARE\\FENROTOR World\\FENROTOR FlexReport SPLM Client\\SPLM\\SPLMFilePath");

                                        registrySubKey.SetValue("DenielCount", iLineCount);
                                        registrySubKey.SetValue("DenielFileName", strFilePath);

                                        globalDenielLogLength = 1;
                                    }
                                    else if (getRegistryKey.GetValue("DenielFileName").ToString() == strFilePath)
                                    {
                                        // Same file as last time: resume after the stored count,
                                        // and store the new count for the next call.
                                        globalDenielLogLength = 2;
                                        iLinesRead = Convert.ToInt32(getRegistryKey.GetValue("DenielCount"));
                                        RegistryKey registrySubKey = registryKey.CreateSubKey(
                                            "SOFTWARE\\FENROTOR World\\FENROTOR FlexReport SPLM Client\\SPLM\\SPLMFilePath");

                                        registrySubKey.SetValue("DenielCount", iLineCount);
                                    }
                                    else if (!string.IsNullOrEmpty(getRegistryKey.GetValue("DenielFileName").ToString()) &&
                                             Convert.ToString(getRegistryKey.GetValue("DenielFileName")) != strFilePath)
                                    {
                                        // A different file is now configured: restart counting
                                        // from this file and process every line.
                                        RegistryKey registrySubKey =
                                            registryKey.CreateSubKey(
                                                "SOFTWARE\\FENROTOR World\\FENROTOR FlexReport SPLM Client\\SPLM\\SPLMFilePath");

                                        registrySubKey.SetValue("DenielCount", iLineCount);
                                        registrySubKey.SetValue("DenielFileName", strFilePath);

                                        globalDenielLogLength = 1;
                                    }
                                }
                            }

                            if (globalDenielLogLength == 1)
                                strNewLines = strLines.ToList();
                            else if (globalDenielLogLength == 2)
                            {
                                if (iLinesRead > iLineCount)
                                    iLinesRead = 0;
                                int iNewLineCount = iLineCount - iLinesRead;
                                strNewLines = strLines.ToList().GetRange(iLinesRead, iNewLineCount);
                            }

                            if (strNewLines.Count > 0)
                                strNewLines.ForEach(x =>
                                {
                                    // Keeps only lines whose first comma field contains "11"
                                    // anywhere in it, so a value such as "110" also passes.
                                    string[] strArray = x.Split(',');
                                    if (strArray[0].Contains("11"))
                                        strlist.Add(x);
                                });
                        }
                        catch (Exception ex)
                        {
                            ErrorLog("File Reading the Content", ex.ToString());
                        }

                        // Walks the filtered lines and groups neighbours that share fields 6, 8
                        // and 9 and whose field 2 values, parsed as integers, are close together.
                        // In the output row these fields become the application, user and host.
                        for (int index2 = 0; index2 < strlist.Count; ++index2)
                        {
                            // A following line exists. If a line has fewer than ten fields or
                            // holds an unparsable number or date, the call throws, the exception
                            // is discarded and that line gets no row.
                            if (strlist.ElementAtOrDefault(index2 + 1) != null)
                            {
                                try
                                {
                                    if (strlist[index2].Split(',')[6] == strlist[index2 + 1].Split(',')[6] &&
                                        strlist[index2].Split(',')[8] == strlist[index2 + 1].Split(',')[8] &&
                                        strlist[index2].Split(',')[9] == strlist[index2 + 1].Split(',')[9])
                                    {
                                        int denialCount = 1;
                                        // GetFirstDeniel returns the next line's field 2 minus
                                        // this line's field 2. A gap from 0 to 60 inclusive starts
                                        // a run of at least two denials.
                                        int firstDeniel = GetFirstDeniel(strlist[index2].Split(',')[2],
                                            strlist[index2 + 1].Split(',')[2], strlist[index2].Split(',')[3],
                                            strlist[index2 + 1].Split(',')[3]);
                                        if (firstDeniel <= 60 && firstDeniel >= 0)
                                        {
                                            ++denialCount;
                                            int index3 = index2;
                                            bool reachedEnd = false;
                                            bool keyChanged = false;
                                            // Extends the run while another line exists, its key
                                            // still matches and the gaps summed from the start
                                            // stay strictly between 0 and 60. For example, field 2
                                            // values 100, 130, 150 and 170 give a first gap of 30,
                                            // then a sum of 50 (kept, count 3), then 70 (stop), so
                                            // the run covers the first three lines.
                                            while (true)
                                            {
                                                if (strlist.ElementAtOrDefault(index3 + 2) == null)
                                                {
                                                    reachedEnd = true;
                                                    break;
                                                }

                                                if (!(strlist[index3 + 1].Split(',')[6] == strlist[index3 + 2].Split(',')[6] &&
                                                      strlist[index3 + 1].Split(',')[8] == strlist[index3 + 2].Split(',')[8] &&
                                                      strlist[index3 + 1].Split(',')[9] == strlist[index3 + 2].Split(',')[9]))
                                                {
                                                    keyChanged = true;
                                                    break;
                                                }

                                                ++index3;
                                                int iSeconds = GetFirstDeniel(strlist[index3].Split(',')[2],
                                                    strlist[index3 + 1].Split(',')[2], strlist[index3].Split(',')[3],
                                                    strlist[index3 + 1].Split(',')[3]);
                                                // Unlike the inclusive first check, this bound is
                                                // strict, so a total of exactly 0 or 60 ends the
                                                // run.
                                                int first = firstDeniel + iSeconds;
                                                if (first < 60 && first > 0)
                                                {
                                                    firstDeniel = first;
                                                    ++denialCount;
                                                }
                                                else
                                                    break;
                                            }

                                            // When the list ends or the key changes, index3 + 1 is
                                            // the last line already counted. When the sum goes
                                            // past the bound, index3 is the last counted line, and
                                            // the line after it is left to start the next group.
                                            int lastIndex = reachedEnd || keyChanged ? index3 + 1 : index3;
                                            // The row takes its names from the first line and its
                                            // first date from that line's field 3. Both the last
                                            // date and OUT come from the last line of the run.
                                            SaveOutput2DataTable(strlist[index2].Split(',')[8], strlist[index2].Split(',')[9],
                                                strlist[index2].Split(',')[6], Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                                Convert.ToDateTime(strlist[lastIndex].Split(',')[3]),
                                                Convert.ToDateTime(strlist[lastIndex].Split(',')[3]),
                                                Convert.ToString(denialCount));
                                            // Points at the run's last line, so the loop's ++
                                            // resumes with the first line outside the run.
                                            index2 = keyChanged || reachedEnd ? index3 + 1 : index3;
                                        }
                                        else
                                        {
                                            // Same key, but the gap is outside 0 to 60: a
                                            // single-denial row dated by this line alone.
                                            SaveOutput2DataTable(strlist[index2].Split(',')[8], strlist[index2].Split(',')[9],
                                                strlist[index2].Split(',')[6], Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                                Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                                Convert.ToDateTime(strlist[index2].Split(',')[3]), "1");
                                        }
                                    }
                                    else
                                    {
                                        // The key differs from the next line's: a single-denial
                                        // row whose OUT is the next line's date.
                                        SaveOutput2DataTable(strlist[index2].Split(',')[8], strlist[index2].Split(',')[9],
                                            strlist[index2].Split(',')[6], Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                            Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                            Convert.ToDateTime(strlist[index2 + 1].Split(',')[3]), "1");
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else
                            {
                                try
                                {
                                    // The last filtered line has no successor, so it becomes a
                                    // single-denial row.
                                    SaveOutput2DataTable(strlist[index2].Split(',')[8], strlist[index2].Split(',')[9],
                                        strlist[index2].Split(',')[6], Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                        Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                        Convert.ToDateTime(strlist[index2].Split(',')[3]), "1");
                                }
                                catch (Exception ex)
                                {
                                    ErrorLog("While Creating a DataTable form file", ex.ToString());
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorLog("Reading Columns from DataTable", ex.ToString());
                }
            }

            return dtDeniedUserLog;
        }

        /// <summary>
        /// Adds one output row and creates the seven columns on first use. A row missing a user,
        /// host or application name is dropped. The DataTable converts strDeniels into the int
        /// column, and any failure is logged.
        /// </summary>
        public void SaveOutput2DataTable(string struserName, string strHostName, string strAppName,
            DateTime FirstDeniel, DateTime LastDeniel, DateTime OUT, string strDeniels)
        {
            try
            {
                if (!dtDeniedUserLog.Columns.Contains("UserName"))
                {
                    dtDeniedUserLog.Columns.Add("UserName", typeof(string));
                    dtDeniedUserLog.Columns.Add("HostName", typeof(string));
                    dtDeniedUserLog.Columns.Add("AppName", typeof(string));
                    dtDeniedUserLog.Columns.Add("FirstDenial", typeof(DateTime));
                    dtDeniedUserLog.Columns.Add("LastDenial", typeof(DateTime));
                    dtDeniedUserLog.Columns.Add("OUT", typeof(DateTime));
                    dtDeniedUserLog.Columns.Add("Denials", typeof(int));
                }

                if (!string.IsNullOrEmpty(struserName) && !string.IsNullOrEmpty(strHostName) &&
                    !string.IsNullOrEmpty(strAppName))
                {
                    dtDeniedUserLog.Rows.Add(struserName.Trim(), strHostName.Trim(), strAppName.Trim(), FirstDeniel, LastDeniel,
                        OUT, strDeniels);
                }
            }
            catch (Exception ex)
            {
                ErrorLog("While adding data rows", ex.ToString());
            }
        }

        /// <summary>
        /// Returns the difference of the two integer strings, next minus current. When that
        /// difference is 0 to 60, it also stores the two date strings in the static date fields. A
        /// parse failure throws to the caller.
        /// </summary>
        private int GetFirstDeniel(string strSeconds, string strNextSeconds, string strfirstDate, string strlastDate)
        {
            int iSeconds = Convert.ToInt32(strNextSeconds) - Convert.ToInt32(strSeconds);
            if (iSeconds <= 60 && iSeconds >= 0)
            {
                globalenddataTime = Convert.ToDateTime(strfirstDate);
                globalstartdataTime = Convert.ToDateTime(strlastDate);
            }

            return iSeconds;
        }

        private DateTime GetLastDeniel(string str)
        {
            return Convert.ToDateTime(str);
        }

        private string getSubStringBetween(string strfilecontent, string strleadingcontent, string strtrailing = "") =>
            string.Empty;

        private void ErrorLog(string errorDescription, string errormessage)
        {
            // Writes to a daily file in an ErrorLogFiles folder under the application base
            // directory, creating the folder if needed.
            string strAppPath = AppDomain.CurrentDomain.BaseDirectory + "ErrorLogFiles";
            string strFileName = strAppPath + "\\RalnoLin-ErrorLog";
            DirectoryInfo directoryInfo = new DirectoryInfo(strAppPath);
            if (!directoryInfo.Exists)
                directoryInfo.Create();
            string tDateYear = DateTime.Now.Year.ToString();
            string tDateMonth = DateTime.Now.Month.ToString();
            string tDateDay = DateTime.Now.Day.ToString();
            // Month and day are not zero-padded, so month 3, day 5 gives a suffix ending in -3-5.
            string strFileDate = tDateYear + "-" + tDateMonth + "-" + tDateDay;
            // The file is opened in append mode, so each call adds one line to that day's file.
            using (StreamWriter streamWriter = new StreamWriter(strFileName + "_" + strFileDate + ".txt", true))
            {
                streamWriter.WriteLine("Date :" + strFileDate + "Error Description :" + errorDescription.Trim() +
                                       " Error : " + errormessage);
                streamWriter.Flush();
            }
        }
    }
}
