/*
 * Runs the licence server as a Windows service whose derived class supplies the customization
 * mode; when launched interactively, it either installs or uninstalls the assembly by flag, or
 * runs the server in the console until Enter is pressed.
 */
using System;
using System.Linq;
using System.Configuration.Install;
using System.ServiceProcess;
using FenteVo.LicenceService.ServerWcfLib;
using FenteVo.PersistentStorageModules.Dto;
using log4net;

namespace FenteVo.LicenceService.WinServiceShared
{
    public abstract class LicenceServiceBase : ServiceBase
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LicenceServiceBase));

        protected abstract CustomizationMode CustomizationMode { get; }

        protected override void OnStart(string[] args)
        {
            // On failure the error is logged and the service stops itself instead of running
            // without a server.
            if (!ServerWorker.RunServer(CustomizationMode))
            {
                Log.ErrorFormat(Properties.Resources.ProblemWithStartingServer);

                Stop();
            }
        }

        protected override void OnStop()
        {
            ServerWorker.StopServer();
        }

        protected static void Run<TService>(string[] args, Func<TService> createService)
            where TService : LicenceServiceBase
        {
            // Non-interactive means the service control manager started the process.
            if (!Environment.UserInteractive)
                Run(createService());
            else if (args.Any())
            {
                // Only the first argument is checked; any other flag does nothing.
                switch (args[0])
                {
                    case "-i": // install
                    case "-install":
                        ManagedInstallerClass.InstallHelper(new[] { typeof (TService).Assembly.Location });
                        break;
                    case "-u": // uninstall
                    case "-uninstall":
                        // The /u switch makes the installer helper uninstall.
                        ManagedInstallerClass.InstallHelper(new[] { "/u", typeof(TService).Assembly.Location });
                        break;
                }
            }
            else
            {
                var instance = createService();
                // Console mode calls the same start and stop hooks the service uses.
                instance.OnStart(args);
                Console.WriteLine("Press <Enter> to stop the service.");
                Console.ReadLine();
                instance.OnStop();
            }
        }
    }
}
