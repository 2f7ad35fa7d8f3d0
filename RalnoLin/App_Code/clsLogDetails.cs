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
        public static DataTable dt2 = new DataTable();

        public static DateTime globalstartdataTime = default;

        public static DateTime globalenddataTime = default;

        public static int globalDenielLogLength = 0;

        public static List<Testing> listAll = new List<Testing>();

        public clsLogDetails()
        {
        }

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

            dtinput.Rows.Add(CompleteLog, Fullpath ?? "", TimeZone, LastRowId, LastRowString ?? "", iFileSize,
                FirstRowString);

            return dtinput;
        }

        public DataTable Flexdebug(DataTable dtInput)
        {
            List<string> stringList1 = new List<string>();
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
                            int num1 = 0;
                            int num2 = 0;
                            string[] source = File.ReadAllLines(path);
                            num2 = Convert.ToInt32(source.Length);
                            using (RegistryKey registryKey =
                                   RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                                       Environment.Is64BitOperatingSystem
                                           ? RegistryView.Registry64
                                           : RegistryView.Registry32))
                            {
                                RegistryKey subKey2 =
                                    registryKey.OpenSubKey(
                                        "SOFTWARE\\FENROTOR World\\FENROTOR FlexReport SPLM Client\\SPLM\\SPLMFilePath");
                                if (subKey2 != null)
                                {
                                    string str = Convert.ToString(subKey2.GetValue("strFilePath"));
                                    if (string.IsNullOrEmpty(Convert.ToString(subKey2.GetValue("DenielCount"))) &&
                                        string.IsNullOrEmpty(Convert.ToString(subKey2.GetValue("DenielFileName"))))
                                    {
                                        RegistryKey registrySubKey =
                                            registryKey.CreateSubKey(
                                                "SOFTWARE\\FENROTOR World\\FENROTOR FlexReport SPLM Client\\SPLM\\SPLMFilePath");

                                        registrySubKey.SetValue("DenielCount", num2);
                                        registrySubKey.SetValue("DenielFileName", str);

                                        globalDenielLogLength = 1;
                                    }
                                    else if ((subKey2.GetValue("DenielFileName").ToString() ?? "") == str)
                                    {
                                        globalDenielLogLength = 2;
                                        num1 = Convert.ToInt32(subKey2.GetValue("DenielCount"));
                                        RegistryKey registrySubKey = registryKey.CreateSubKey(
                                            "SOFTWARE\\FENROTOR World\\FENROTOR FlexReport SPLM Client\\SPLM\\SPLMFilePath");

                                        registrySubKey.SetValue("DenielCount", num2);
                                    }
                                    else if (!string.IsNullOrEmpty(subKey2.GetValue("DenielFileName").ToString() ?? "") &&
                                             Convert.ToString(subKey2.GetValue("DenielFileName")) != str)
                                    {
                                        RegistryKey registrySubKey =
                                            registryKey.CreateSubKey(
                                                "SOFTWARE\\FENROTOR World\\FENROTOR FlexReport SPLM Client\\SPLM\\SPLMFilePath");

                                        registrySubKey.SetValue("DenielCount", num2);
                                        registrySubKey.SetValue("DenielFileName", str);

                                        globalDenielLogLength = 1;
                                    }
                                }
                            }

                            if (globalDenielLogLength == 1)
                                stringList1 = source.ToList();
                            else if (globalDenielLogLength == 2)
                            {
                                if (num1 > num2)
                                    num1 = 0;
                                int count1 = num2 - num1;
                                stringList1 = source.ToList().GetRange(num1, count1);
                            }

                            if (stringList1.Count > 0)
                                stringList1.ForEach((Action<string>)(x =>
                                {
                                    string[] strArray = x.Split(',');
                                    if (strArray[0].Contains("11"))
                                        strlist.Add(x);
                                }));
                        }
                        catch (Exception ex)
                        {
                            ErrorLog("File Reading the Content", ex.ToString());
                        }

                        for (int index2 = 0; index2 < strlist.Count; ++index2)
                        {
                            if (strlist.ElementAtOrDefault(index2 + 1) != null)
                            {
                                try
                                {
                                    if (strlist[index2].Split(',')[6] == strlist[index2 + 1].Split(',')[6] &&
                                        strlist[index2].Split(',')[8] == strlist[index2 + 1].Split(',')[8] &&
                                        strlist[index2].Split(',')[9] == strlist[index2 + 1].Split(',')[9])
                                    {
                                        int denialCount = 1;
                                        int firstDeniel = GetFirstDeniel(strlist[index2].Split(',')[2],
                                            strlist[index2 + 1].Split(',')[2], strlist[index2].Split(',')[3],
                                            strlist[index2 + 1].Split(',')[3]);
                                        if (firstDeniel <= 60 && firstDeniel >= 0)
                                        {
                                            ++denialCount;
                                            int index3 = index2;
                                            bool reachedEnd = false;
                                            bool keyChanged = false;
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
                                                int num = GetFirstDeniel(strlist[index3].Split(',')[2],
                                                    strlist[index3 + 1].Split(',')[2], strlist[index3].Split(',')[3],
                                                    strlist[index3 + 1].Split(',')[3]);
                                                int first = firstDeniel + num;
                                                if (first < 60 && first > 0)
                                                {
                                                    firstDeniel = first;
                                                    ++denialCount;
                                                }
                                                else
                                                    break;
                                            }

                                            int lastIndex = reachedEnd || keyChanged ? index3 + 1 : index3;
                                            SaveOutput2DataTable(strlist[index2].Split(',')[8], strlist[index2].Split(',')[9],
                                                strlist[index2].Split(',')[6], Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                                Convert.ToDateTime(strlist[lastIndex].Split(',')[3]),
                                                Convert.ToDateTime(strlist[lastIndex].Split(',')[3]),
                                                Convert.ToString(denialCount));
                                            index2 = keyChanged || reachedEnd ? index3 + 1 : index3;
                                        }
                                        else
                                        {
                                            SaveOutput2DataTable(strlist[index2].Split(',')[8], strlist[index2].Split(',')[9],
                                                strlist[index2].Split(',')[6], Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                                Convert.ToDateTime(strlist[index2].Split(',')[3]),
                                                Convert.ToDateTime(strlist[index2].Split(',')[3]), "1");
                                        }
                                    }
                                    else
                                    {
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

            return dt2;
        }

        public void SaveOutput2DataTable(string struserName, string strHostName, string strAppName,
            DateTime FirstDeniel, DateTime LastDeniel, DateTime OUT, string strDeniels)
        {
            try
            {
                if (!dt2.Columns.Contains("UserName"))
                {
                    dt2.Columns.Add("UserName", typeof(string));
                    dt2.Columns.Add("HostName", typeof(string));
                    dt2.Columns.Add("AppName", typeof(string));
                    dt2.Columns.Add("FirstDenial", typeof(DateTime));
                    dt2.Columns.Add("LastDenial", typeof(DateTime));
                    dt2.Columns.Add("OUT", typeof(DateTime));
                    dt2.Columns.Add("Denials", typeof(int));
                }

                if (!string.IsNullOrEmpty(struserName) && !string.IsNullOrEmpty(strHostName) &&
                    !string.IsNullOrEmpty(strAppName))
                {
                    dt2.Rows.Add(struserName.Trim(), strHostName.Trim(), strAppName.Trim(), FirstDeniel, LastDeniel,
                        OUT, strDeniels);
                }
            }
            catch (Exception ex)
            {
                ErrorLog("While adding data rows", ex.ToString());
            }
        }

        private int GetFirstDeniel(string str, string str2, string strfirstDate, string strlastDate)
        {
            int num = Convert.ToInt32(str2) - Convert.ToInt32(str);
            if (num <= 60 && num >= 0)
            {
                globalenddataTime = Convert.ToDateTime(strfirstDate);
                globalstartdataTime = Convert.ToDateTime(strlastDate);
            }

            return num;
        }

        private DateTime GetLastDeniel(string str)
        {
            return Convert.ToDateTime(str);
        }

        private string getSubStringBetween(string strfilecontent, string strleadingcontent, string strtrailing = "") =>
            string.Empty;

        private void ErrorLog(string errorDescription, string errormessage)
        {
            string str5 = AppDomain.CurrentDomain.BaseDirectory + "ErrorLogFiles";
            string str6 = str5 + "\\RalnoLin-ErrorLog";
            DirectoryInfo directoryInfo = new DirectoryInfo(str5);
            if (!directoryInfo.Exists)
                directoryInfo.Create();
            string str7 = DateTime.Now.Year.ToString();
            string str8 = DateTime.Now.Month.ToString();
            string str9 = DateTime.Now.Day.ToString();
            string str10 = str7 + "-" + str8 + "-" + str9;
            using (StreamWriter streamWriter = new StreamWriter(str6 + "_" + str10 + ".txt", true))
            {
                streamWriter.WriteLine("Date :" + str10 + "Error Description :" + errorDescription.Trim() +
                                       " Error : " + errormessage);
                streamWriter.Flush();
            }
        }
    }
}
