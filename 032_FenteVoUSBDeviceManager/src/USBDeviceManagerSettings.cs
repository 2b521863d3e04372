namespace FenteVo.USBDeviceManager
{
    /// <summary>
    /// Pipe name and timeouts handed to the IPC client when the singleton is built.
    /// </summary>
    public class USBDeviceManagerSettings
    {
        public const string PIPE_NAME = "FenteVoUSBDeviceManagerPipe";
        public const int CONNECTION_TIMEOUT = 5000;
        public const int READ_TIMEOUT = 120000;
        public const int WRITE_TIMEOUT = 2000;
        // Minimum time in miliseconds for waiting dialog shows (+ 1000 ms for close thread)
        public const int MIN_SHOW_TIME_WAITING_DIALOG = 1000;
    }
}
