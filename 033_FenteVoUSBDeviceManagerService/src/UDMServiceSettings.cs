/*
 * Name, description and start-after-install flag that the installer uses to register and start the
 * service.
 */
namespace FenteVo.USBDeviceManagerService
{
    public class UDMServiceSettings
    {
        public const string SERVICE_NAME = "USB Device Manager Service";
        public const string SERVICE_DESCRIPTION = "FenteVo USB Device Manager Service";
        public const bool START_AFTER_INSTALATION = true;
    }
}
