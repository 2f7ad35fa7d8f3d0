/*
 * Command-line tool that chooses one clsSPLMUpdateClientConfig action by argument count and first
 * argument, prints its result to standard output and returns 0. An unmatched form prints usage to
 * standard error and returns 1; an exception also returns 1, after printing only its message
 * there.
 */
using System;

namespace SelbeFen
{
    static class Program
    {
        //Runs from the folder that holds "FENROTOR FlexReport SPLM.exe.config"
        static int Main(string[] args)
        {
            clsSPLMUpdateClientConfig clsConfig = new clsSPLMUpdateClientConfig();
            try
            {
                if (args.Length == 2 && args[0] == "-iis")
                {
                    Console.WriteLine(clsConfig.SetClientTestValueIIS(args[1]));
                }
                else if (args.Length == 2 && !args[0].StartsWith("-"))
                {
                    Console.WriteLine(clsConfig.SetClientTestValue(args[0], args[1]));
                }
                else if (args.Length == 1 && args[0] == "-savepath")
                {
                    Console.WriteLine(clsConfig.SavePathRegistry());
                }
                else if (args.Length == 1 && args[0] == "-selfstart")
                {
                    Console.WriteLine(clsConfig.loadFromConfig(AppDomain.CurrentDomain.BaseDirectory).OuterXml);
                }
                else
                {
                    Console.Error.WriteLine("usage: SelbeFen.exe <server address[:port]> <pdlice path> | -iis <server address[:port]> | -savepath | -selfstart");
                    return 1;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error: " + ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
