/*
 * Entry point that hands a single UDMService instance to the Windows service control manager to
 * run.
 */
using System.ServiceProcess;

namespace FenteVo.USBDeviceManagerService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[]
			{
				new UDMService()
			};

            ServiceBase.Run(ServicesToRun);
        }
    }
}
