/*
 * Rewrites the WCF client endpoint addresses in the client's config file so they point at a given
 * host, then records related paths in the registry. Both rewrite methods load the config and find
 * its system.serviceModel section. They walk its client children, rebuild the address of each
 * client's first endpoint from the new host plus the old path, and write the file back through
 * saveConfigDoc. SetClientTestValue keeps a plain service path, while SetClientTestValueIIS turns
 * it into a RalnoLinService .svc path. The node field is shared scratch state that each rewrite
 * call overwrites.
 */
using System;
using System.Linq;
using System.Xml;
using System.Configuration;
using System.Xml.Serialization;
using System.Net.NetworkInformation;
using System.ServiceProcess;
using Microsoft.Win32;
using System.Security.AccessControl;


namespace SelbeFen
{
    class clsSPLMUpdateClientConfig : AppSettingsReader
    {
        /// <summary>
        /// Holds the system.serviceModel section of the document last loaded by a rewrite method;
        /// it is reassigned on every call.
        /// </summary>
        XmlNode node;
        XmlDocument xmlDoc;
        /// <summary>
        /// Holds the client config file name only once loadConfigDoc has run.
        /// </summary>
        public String docName = String.Empty;
        public Boolean SetClientTestValue(String ipaddress, String strLocation)
        {
                XmlDocument xDoc = new XmlDocument();
                loadConfigDoc(xDoc);
                try
                {
                    // Reloads the file by relative name, resolved against the working directory,
                    // replacing what loadConfigDoc read; a failure here surfaces as
                    // InvalidOperationException rather than false.
                    xDoc.Load("FENROTOR FlexReport SPLM.exe.config");
                    node = xDoc.SelectSingleNode("//system.serviceModel");
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException("Error: " + ex.Message);
                }
                if (node == null)
                {
                    throw new InvalidOperationException("service model section not found");
                }
                try
                {

                    node.SelectSingleNode("//client");
                    if (node != null)
                    {
                        String address;
                        foreach (XmlNode child in node)
                        {
                            if (child.Name == "client")
                            {
                                // Endpoint addresses are tested in this order, so one containing
                                // both RalnoLinService/ and /SPLMService takes this first branch.
                                if (child["endpoint"].Attributes["address"].Value.Contains("RalnoLinService/"))
                                {
                                    address = child["endpoint"].Attributes["address"].Value.Substring(child["endpoint"].Attributes["address"].Value.IndexOf("/", 7)); //IP Address + 1
                                    address = address.Substring(1);
                                    address = address.Replace("RalnoLinService/", "");
                                    if (address.Contains(".svc")) { address = address.Replace(".svc", ""); }
                                    if (address == "Service") { address = "SPLMService"; }
                                    address = "http://" + ipaddress + "/" + address;
                                    child["endpoint"].Attributes["address"].Value = address;
                                }
                                
                                else if (child["endpoint"].Attributes["address"].Value.Contains("/SPLMService"))
                                {
                                    address = child["endpoint"].Attributes["address"].Value.Substring(child["endpoint"].Attributes["address"].Value.IndexOf("/", 7)); //IP Address + 1
                                    address = address.Substring(1);
                                    address ="http://" + ipaddress + "/" + address;
                                    child["endpoint"].Attributes["address"].Value = address;
                                }
                                else if (child["endpoint"].Attributes["address"].Value.Contains("/Service"))
                                {
                                    address = child["endpoint"].Attributes["address"].Value.Substring(child["endpoint"].Attributes["address"].Value.IndexOf("/", 7)); //IP Address + 1
                                    address = address.Substring(1);
                                    // A bare "Service" path is renamed to SPLMService, the same as
                                    // in the RalnoLinService branch.
                                    if (address == "Service") { address = "SPLMService"; }
                                    address = "http://" + ipaddress + "/" + address;
                                    child["endpoint"].Attributes["address"].Value = address;
                                }
                            }
                        }
                    }
                    // Any exception from the rewrite or the save is caught below and reported as
                    // false. This includes a client element with no endpoint child or an endpoint
                    // with no address attribute.
                    saveConfigDoc(xDoc, "FENROTOR FlexReport SPLM.exe.config");

                    // Registry.SetValue creates the key if it does not exist; writing under
                    // HKEY_LOCAL_MACHINE needs enough rights, otherwise the method returns false.
                    Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\FENROTOR World\FENROTOR FlexReport SPLM Client", "pdlicelocation", strLocation);
                    return true;
                }
                catch
                {
                    return false;
                }


        }

        public Boolean SetClientTestValueIIS(String ipaddress)
        {
                XmlDocument xDoc = new XmlDocument();
                // Unlike the try-wrapped load in SetClientTestValue, a load failure here reaches
                // the caller unchanged.
                xDoc.Load("FENROTOR FlexReport SPLM.exe.config");
                node = xDoc.SelectSingleNode("//system.serviceModel");
                if (node == null)
                {
                    throw new InvalidOperationException("service model section not found");
                }
                try
                {                    
                    node.SelectSingleNode("//client");
                    if (node != null)
                    {
                        //Replace ip address and format address
                        String address;
                        foreach (XmlNode child in node)
                        {
                            if (child.Name == "client")
                            {
                                if (child["endpoint"].Attributes["address"].Value.Contains("RalnoLinService/"))
                                {
                                    address = child["endpoint"].Attributes["address"].Value.Substring(child["endpoint"].Attributes["address"].Value.IndexOf("/", 7)); //IP Address + 1
                                    address = address.Substring(1);
                                    // Addresses already under RalnoLinService/ keep their whole
                                    // path and get only the new host.
                                    address = "http://" + ipaddress + "/" + address;
                                    child["endpoint"].Attributes["address"].Value = address;
                                }
                                else
                                {
                                    address = child["endpoint"].Attributes["address"].Value.Substring(child["endpoint"].Attributes["address"].Value.IndexOf("/", 7)); //IP Address + 1
                                    address = address.Substring(1);                                     
                                    address = "http://" + ipaddress + "/RalnoLinService/" + address + ".svc";
                                    child["endpoint"].Attributes["address"].Value = address;
                                }
                            }
                        }
                    }
                    saveConfigDoc(xDoc, "FENROTOR FlexReport SPLM.exe.config");

                    return true;
                }
                catch
                {
                    return false;
                }
        }
        
        /// <summary>
        /// Loads the self-start service's config from the application base directory, keeps it in
        /// xmlDoc and returns it.
        /// </summary>
        public XmlDocument loadFromConfig(String foldername)
        {
            xmlDoc = new XmlDocument();

            xmlDoc.Load(AppDomain.CurrentDomain.BaseDirectory + "//FENROTOR FlexReportSelfStartService.exe.Config");
            
            /********* Access the connectionStrings section ***********/
            XmlNode test = xmlDoc.SelectSingleNode("configuration/connectionStrings");

            return xmlDoc;
        }
        
        /// <summary>
        /// Loads the client config from the application base directory into the caller's document
        /// and records the file name in docName.
        /// </summary>
        XmlDocument loadConfigDoc(XmlDocument cfgDoc)
        {
            docName = "FENROTOR FlexReport SPLM.exe.config";
            cfgDoc.Load(AppDomain.CurrentDomain.BaseDirectory + "//" + docName);
            return cfgDoc;
        }
        void saveConfigDoc(XmlDocument cfgDoc, String cfgDocPath)
        {
            try
            {
                // A null encoding makes XmlTextWriter write UTF-8; the target file is created or
                // overwritten, and the document is written with indentation.
                XmlTextWriter txtWrite = new XmlTextWriter(cfgDocPath, null);
                txtWrite.Formatting = Formatting.Indented;
                cfgDoc.WriteTo(txtWrite);
                txtWrite.Flush(); txtWrite.Close();
            }
            catch
            {
                // Rethrows the original exception unchanged, so the rewrite methods' catch blocks
                // turn it into false.
                throw;
            }
        }
        
        /// <summary>
        /// Creates or opens the SPLMFilePath key under HKEY_LOCAL_MACHINE and stores the current
        /// user's Documents folder as strPath; it returns true whenever no exception is thrown.
        /// </summary>
        public Boolean SavePathRegistry()
        {
            RegistryKey regInstallPath = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\FENROTOR World\FENROTOR FlexReport SPLM Client\SPLM\SPLMFilePath");
            regInstallPath.SetValue("strPath", Environment.GetFolderPath(Environment.SpecialFolder.Personal));

            return true;
        }
    }
}
