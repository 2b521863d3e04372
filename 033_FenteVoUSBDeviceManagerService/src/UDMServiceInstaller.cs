/*
 * Installer found by installation tools through RunInstaller. It registers the service to run as
 * LocalSystem with automatic start. The display name appends the assembly's version and
 * configuration attributes to the service name. Install starts the service right after
 * registration when START_AFTER_INSTALATION is set.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Configuration.Install;
using System.ComponentModel;
using System.ServiceProcess;
using FenteVo.Utils;

namespace FenteVo.USBDeviceManagerService
{
    [RunInstaller(true)]
    public class UDMServiceInstaller : Installer
    {
        public UDMServiceInstaller()
        {
            ServiceProcessInstaller serviceProcessInstaller = CreateServiceProcessInstaller();
            ServiceInstaller serviceInstaller = CreateServiceInstaller();

            Installers.Add(serviceProcessInstaller);
            Installers.Add(serviceInstaller);
        }

        private ServiceInstaller CreateServiceInstaller()
        {
            ServiceInstaller serviceInstaller;
            serviceInstaller = new ServiceInstaller();
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            AssemblyInfoAtributesAccessor asmInfo = new AssemblyInfoAtributesAccessor(Assembly.GetExecutingAssembly());

            serviceInstaller.ServiceName = UDMServiceSettings.SERVICE_NAME;
            serviceInstaller.DisplayName = UDMServiceSettings.SERVICE_NAME + string.Format(" (ver. {0})", asmInfo.AssemblyVersion + asmInfo.AssemblyConfiguration);
            serviceInstaller.Description = UDMServiceSettings.SERVICE_DESCRIPTION;
            return serviceInstaller;
        }

        private ServiceProcessInstaller CreateServiceProcessInstaller()
        {
            ServiceProcessInstaller serviceProcessInstaller;
            serviceProcessInstaller = new ServiceProcessInstaller();
            serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
            return serviceProcessInstaller;
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);

            if (UDMServiceSettings.START_AFTER_INSTALATION)
            {
                // The controller finds the service by the same SERVICE_NAME used at registration,
                // so base.Install must run first.
                ServiceController sc = new ServiceController(UDMServiceSettings.SERVICE_NAME);
                sc.Start();
            }
        }
    }
}
