/*
 * Narrows scanned devices to the target. A device passes only when ExtendedInfo reports DFU mode,
 * its VID and PID equal the NanoProperties values, and its serial string equals
 * NanoProperties.SerialNumber unless IgnoreSerialNumber is set.
 */
using System.Collections.Generic;
using FenteVo.NanoEdit.Programmer.LMDFU;

namespace FenteVo.NanoEdit.Programmer.Nano
{
    public class NanoDevices : LMDFUDevices
    {
        public NanoDevices(int aMaxNumScannedDevices)
            : base(aMaxNumScannedDevices)
        {
        }

        protected override void DoFilterDevices(List<LMDFUDevice> aBusDeviceList, List<LMDFUDevice> aFilterDeviceList)
        {
            foreach (LMDFUDevice busDevice in aBusDeviceList)
            {
                if (busDevice.ExtendedInfo.DFUMode &&
                    (busDevice.ExtendedInfo.SerialString.Equals(NanoProperties.SerialNumber) ||
                     NanoProperties.IgnoreSerialNumber) &&
                    busDevice.ExtendedInfo.VID.Equals(NanoProperties.VendorID) &&
                    busDevice.ExtendedInfo.PID.Equals(NanoProperties.ProductID))
                {
                    aFilterDeviceList.Add(busDevice);
                }
            }

            // The count covers the whole filtered list after the loop, so two or more entries
            // raise DeviceDuplicityException with that count instead of returning an ambiguous
            // list.
            if (aFilterDeviceList.Count > 1)
            {
                throw new DeviceDuplicityException(aFilterDeviceList.Count);
            }
        }
    }
}
