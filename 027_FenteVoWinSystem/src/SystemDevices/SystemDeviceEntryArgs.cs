using System;

namespace FenteVo.WinSystem.SystemDevices
{
    /// <summary>
    /// One device of an enumeration: its info set, its SetupAPI data and its instance ID.
    /// </summary>
    public class SystemDeviceEntryArgs
    {
        public SystemDeviceEntryArgs(IntPtr infoSet, Win32.DeviceInfoData deviceInfoData, string deviceInstanceID)
        {
            InfoSet = infoSet;
            DeviceInfoData = deviceInfoData;
            DeviceInstanceID = deviceInstanceID;
        }

        public IntPtr InfoSet { get; private set; }

        public Win32.DeviceInfoData DeviceInfoData { get; private set; }

        public string DeviceInstanceID { get; private set; }

        public bool Cancel { get; set; }

        public bool ReadDriverInfoData { get; set; }
    }
}
