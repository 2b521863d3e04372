/*
 * Holds the pipe name constant shared by code using this library.
 */
namespace FenteVo.IPC.UDM
{
    public class UDMGlobals
    {
        public const string PipeName = "FenteVoUSBDeviceManagerPipe";
    }
}
