/*
 * Supplies the repair sequence one request per NextRequest call: remove conflicting FenteVo
 * devices, auto-claim the COM database, scan for new devices, then fetch the device list; after
 * that it returns null.
 */
using FenteVo.IPC;
using System.Threading;

namespace FenteVo.USBDeviceManager
{
    public class UDMPackageRepairAll : UDMCustomPackage
    {
        public UDMPackageRepairAll(USBDeviceManager usbDeviceManager) : base(usbDeviceManager)
        {
        }        

        public override FenteVo.IPC.IIPCRequest NextRequest()
        {
            switch(state)
            {
                case 0:
                    state++;
                    return requestBuilder.CreateRequestForRemoveAllFenteVoUSBDevicesInConflict();

                case 1:
                    state++;
                    return requestBuilder.CreateRequestForAutoClaimCOMDatabase();

                case 2:
                    state++;
                    return requestBuilder.CreateRequestForScanForNewDevices();

                case 3:
                    // The three-second pause delays the final list request after the scan request
                    // has been handed out.
                    Thread.Sleep(3000);
                    state++;
                    return requestBuilder.CreateRequestForUSBDeviceList();

                default:
                    return null;
            }
        }
    }
}
