/*
 * Registers the service under FenteVoLicenceService.Name, so the installed name matches the
 * running service's ServiceName; the service runs as LocalSystem and starts automatically when the
 * system starts.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace FenteVo.LicenceService.Start
{
    /// <summary>
    /// Installs the service (run with -i, removed with -u).
    /// </summary>
    [RunInstaller(true)]
    public class FenteVoLicenceServiceInstaller : Installer
    {
        public FenteVoLicenceServiceInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller { ServiceName = FenteVoLicenceService.Name, StartType = ServiceStartMode.Automatic });
        }
    }
}
