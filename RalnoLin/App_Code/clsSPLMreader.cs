/*
 * Parses a comma-separated pdlice report into a DataSet of two string-typed tables, Clients and
 * Features. Both tables are built before the file is read, so a caller gets them with their
 * columns even from an empty file. Each line is split on commas and kept only when its first field
 * is CLIENT with exactly nine fields or FEATURE with exactly five.
 */
using System;
using System.Data;
using System.IO;

namespace RalnoLin.App_Code
{
    class clsSPLMreader
    {
        //Reads the report of "pdlice -m": Tables[0] the checked-out licences, Tables[1] the features
        //FEATURE,<server>,<feature>,<licences>,<in use>
        //CLIENT,<server>,<client node>,<client address>,<client name>,<feature>,<checkout time>,<pid>,<batch>
        public DataSet SPLMreader(string strFile)
        {
            DataSet dsSPLM = new DataSet();
            DataTable dtClients = dsSPLM.Tables.Add("Clients");
            foreach (string strColumn in new[] { "Server", "ClientNode", "ClientAddress", "ClientName", "ProdTag", "CheckoutTime", "PID", "Batch" })
            {
                dtClients.Columns.Add(strColumn);
            }
            DataTable dtFeatures = dsSPLM.Tables.Add("Features");
            foreach (string strColumn in new[] { "Server", "Feature", "FeatureCount", "FeatureUsed" })
            {
                dtFeatures.Columns.Add(strColumn);
            }

            try
            {
                foreach (string strLine in File.ReadAllLines(strFile))
                {
                    string[] strFields = strLine.Split(',');
                    // A field that holds a comma changes the count, so that line is dropped;
                    // "CLIENT,srv,ws03" gives three fields and adds nothing, and an empty line
                    // gives one.
                    if (strFields[0] == "CLIENT" && strFields.Length == 9)
                    {
                        dtClients.Rows.Add(strFields[1], strFields[2], strFields[3], strFields[4], strFields[5], strFields[6], strFields[7], strFields[8]);
                    }
                    else if (strFields[0] == "FEATURE" && strFields.Length == 5)
                    {
                        dtFeatures.Rows.Add(strFields[1], strFields[2], strFields[3], strFields[4]);
                    }
                }
            }
            catch (Exception e)
            {
                // The whole file is read before any row is added, so a file that cannot be read
                // leaves both tables empty after the error is logged.
                clsmodADO.ErrorLog(" Error in SPLMreader: ", "strFile: " + strFile + " " + e.ToString());
            }

            return dsSPLM;
        }
    }
}
