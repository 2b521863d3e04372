/*
 * Serializable description of one USB device behind a COM port: the port number, name and state,
 * the device instance ID and a description.
 */
using System;
using System.Collections.Generic;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMUSBDevice : IUDMUSBDevice 
    {

        public UDMUSBDevice(int comPortNumber, string comPortName, UDMCOMPortState comPortState, string deviceID, string deviceDescription)
        {
            COMPortNumber = comPortNumber;
            COMPortName = comPortName;
            COMPortState = comPortState;
            // The deviceID argument is stored as DeviceInstanceID.
            DeviceInstanceID = deviceID;
            DeviceDescription = deviceDescription;

            // Starts empty; as a List<UDMUSBDevice> it passes AllowedTypesBinder, and nested
            // devices are serialized along with their parent.
            ConflictDevices = new List<UDMUSBDevice>();
        }

        public UDMCOMPortState COMPortState { get; private set; }

        public int COMPortNumber { get; private set; }

        public string COMPortName { get; private set; }

        public string DeviceInstanceID { get; private set; }

        public string DeviceDescription { get; private set; }

        public List<UDMUSBDevice> ConflictDevices { get; private set; }

        
    }
}
