/*
 * Serializable request naming the USB devices to remove; the list starts empty and, having a
 * public setter, may also be replaced.
 */
using System;
using System.Collections.Generic;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMRequestRemoveUSBDevices : UDMProtocolCustomRequest, IUDMRequestRemoveUSBDevices
    {
        public UDMRequestRemoveUSBDevices()
        {
            DevicesToRemove = new List<UDMUSBDevice>();
        }

        public List<UDMUSBDevice> DevicesToRemove { get; set; }
    }
}
