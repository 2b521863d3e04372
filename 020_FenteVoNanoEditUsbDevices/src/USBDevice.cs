using System;
using System.Text;

namespace FenteVo.NanoEdit.UsbDevices
{
    /// <summary>
    /// One connected USB device: its interface path, COM port (-1 = none) and serial number, read
    /// through SetupAPI; DFU comes from the matching supported-device entry.
    /// </summary>
    public class USBDevice
    {
        public USBDevice(string devicePath)
        {
            DevicePath = devicePath;
            COMPort = -1;
            SerialNumber = string.Empty;
        }

        public string DevicePath { get; private set; }

        public int COMPort { get; set; }

        public string SerialNumber { get; set; }

        public bool DFU { get; set; }

        public bool IsOnBus { get; set; }

        public bool CompareToDevice(USBDevice device)
        {
            return string.Equals(DevicePath, device.DevicePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the "PortName" value (e.g. "COM5") of the device's registry key.
        /// </summary>
        public void ParsePortName(IntPtr hInfoSet, ref Win32USB.DeviceInfoData deviceInfoData)
        {
            IntPtr key = Win32USB.SetupDiOpenDevRegKey(hInfoSet, ref deviceInfoData, Win32USB.DICS_FLAG_GLOBAL, 0, Win32USB.DIREG_DEV, Win32USB.KEY_QUERY_VALUE);
            if (key == Win32USB.INVALID_HANDLE_VALUE)
            {
                return;
            }
            try
            {
                StringBuilder portName = new StringBuilder(32);
                uint type, size = (uint)portName.Capacity;
                int port;
                if (Win32USB.RegQueryValueEx(key, "PortName", 0, out type, portName, ref size) == Win32USB.ERROR_SUCCESS &&
                    portName.ToString().StartsWith("COM", StringComparison.OrdinalIgnoreCase) &&
                    int.TryParse(portName.ToString().Substring(3), out port))
                {
                    COMPort = port;
                }
            }
            finally
            {
                Win32USB.RegCloseKey(key);
            }
        }

        /// <summary>
        /// The serial number is the last part of the device instance ID, e.g. "USB\VID_1CC9&amp;PID_0016\1002".
        /// </summary>
        public void ParseSerialNumber(IntPtr hInfoSet, ref Win32USB.DeviceInfoData deviceInfoData)
        {
            StringBuilder instanceId = new StringBuilder(256);
            uint size;
            if (Win32USB.SetupDiGetDeviceInstanceId(hInfoSet, ref deviceInfoData, instanceId, (uint)instanceId.Capacity, out size))
            {
                string id = instanceId.ToString();
                SerialNumber = id.Substring(id.LastIndexOf('\\') + 1);
            }
        }
    }

    public class USBDeviceArgs : EventArgs
    {
        public USBDeviceArgs(USBDevice device)
        {
            Device = device;
        }

        public USBDevice Device { get; private set; }
    }
}
