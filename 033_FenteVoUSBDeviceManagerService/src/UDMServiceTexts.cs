/*
 * Error text sent to IPC clients for request types the executor doesn't handle.
 */
namespace FenteVo.USBDeviceManagerService
{
    public class UDMServiceTexts
    {
        public const string ErrorMessageRequestIsNotSupported = "Request is not supported";
    }
}
