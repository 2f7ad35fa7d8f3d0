/*
 * Starts cmd.exe with /c and the quoted file path, hides its window when iWindowStyle is 0 and
 * shows it for any other value, and waits for it to finish only when bWait is set. An exception is
 * passed to clsmodADO.ErrorLog with both arguments and is not rethrown.
 */
using System;
using System.Diagnostics;

namespace RalnoLin.App_Code
{
    class clsxShell
    {
        //Runs a .cmd file through the command interpreter, as VB's Shell does (iWindowStyle 0 = hidden)
        public void xShell(string strFile, string strCommand, int iWindowStyle, bool bWait)
        {
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo("cmd.exe", "/c \"" + strFile + "\"");
                psi.WindowStyle = iWindowStyle == 0 ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal;
                using (Process proc = Process.Start(psi))
                {
                    if (bWait)
                    {
                        proc.WaitForExit();
                    }
                }
            }
            catch (Exception e)
            {
                clsmodADO.ErrorLog(" Error in xShell: ", "strFile: " + strFile + " strCommand: " + strCommand + " " + e.ToString());
            }
        }
    }
}
