/*
 * Wraps one prebuilt request as a package: the first NextRequest call returns it and every later
 * call returns null.
 */
using FenteVo.IPC;

namespace FenteVo.USBDeviceManager
{
    public class UDMPackageSingleRequest : UDMCustomPackage
    {
        /// <summary>
        /// Returned unchanged by the first NextRequest call.
        /// </summary>
        private IIPCRequest request;

        public UDMPackageSingleRequest(USBDeviceManager usbDeviceManager, IIPCRequest request)
            : base(usbDeviceManager)
        {
            this.request = request;
        }

        public override FenteVo.IPC.IIPCRequest NextRequest()
        {
            switch (state)
            {
                case 0:
                    state++;
                    return request;

                default:
                    return null;
            }
        }
    }
}
