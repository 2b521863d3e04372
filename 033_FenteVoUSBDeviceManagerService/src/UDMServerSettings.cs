/*
 * Fixed configuration for the IPC pipe server that UDMService creates: pipe name, client limit,
 * timeouts.
 */
namespace FenteVo.USBDeviceManagerService
{
    public class UDMServerSettings
    {

        public const int READ_TIMEOUT = 30000;
        public const int WRITE_TIMEOUT = 5000;
        public const byte MAX_NUM_CLIENTS = 10;
        public const string PIPE_NAME = "FenteVoUSBDeviceManagerPipe";
    }
}
