/*
 * Hosts clsSPLMWindowsService; ServiceBase.Run blocks until the service stops.
 */
using System.ServiceProcess;

namespace RalnoLin
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new clsSPLMWindowsService());
        }
    }
}
