/*
 * Registers the service at install time: the process runs under LocalSystem, and the service
 * starts automatically.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace FenteVo.PersistentStorage.Service
{
    /// <summary>
    /// Installs the service (run with -install, removed with -uninstall).
    /// </summary>
    [RunInstaller(true)]
    public class PersistentStorageServiceInstaller : Installer
    {
        public PersistentStorageServiceInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            // The name comes from the same constant that the service's constructor assigns to
            // ServiceName, so the two agree.
            Installers.Add(new ServiceInstaller { ServiceName = PersistentStorageService.Name, StartType = ServiceStartMode.Automatic });
        }
    }
}
