using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;


namespace FenteVo.NanoEdit.UsbDevices
{
    /// <summary>
    /// Delegate declaration.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="Args"></param>
    public delegate void USBDeviceDelegate(object sender, USBDeviceArgs Args); 

    /// <summary>
    /// List of USB devices
    /// This is just wrapper which detects device count changes.
    /// </summary>
    public class USBDeviceList : List<USBDevice>
    {
        private Guid[] guid;
        private SupportedUSBDeviceList suppUSBDevices;

        // Events
        public event USBDeviceDelegate DeviceConnected;
        public event USBDeviceDelegate DeviceRemoved;

        /// <summary>
        /// Constructor GUID is externally specified array of device class identifiers.
        /// This GUID must be known and specified in advance.
        /// </summary>
        public USBDeviceList(System.Guid[] GUID, SupportedUSBDeviceList SupportedDevices)
        {
            guid = GUID;
            suppUSBDevices = SupportedDevices;
            // The list starts empty, so the first UpdateDeviceList call raises DeviceConnected for
            // every supported device already attached.
            Clear();
        }


        // Update device list
        public void UpdateDeviceList()
        {
            // Start device list comparison
            List<USBDevice> filtered = GetFilteredUSBDevices();

            USBDevice found;

            // First clear all IsOnBus flags
            // Compare actual devices list to filtered
            foreach (USBDevice Device in this)
            {
                // Every known device is first marked off the bus. Any device not seen again in
                // this scan keeps the false flag and is removed by the last loop.
                Device.IsOnBus = false;
            }

            foreach (USBDevice Device in filtered)
            {
                // A newly added device must also be flagged, or the removal pass below would drop
                // it again straight away.
                Device.IsOnBus = true;

                // Find if filtered device is in actual device list
                if (ContainsDevice(this, Device, out found))
                {
                    // Device detected, just update IsOnBus flag
                    // No new event generation
                    found.IsOnBus = true;
                }
                else
                {
                    // Device connected, add device to list and generate new event
                    this.Add(Device);
                    // The event is raised after Add, so handlers already see the device in the
                    // list.
                    OnDeviceConnected(this, new USBDeviceArgs(Device));
                }
            }

            // The loop runs over a copy because removing items from a List while enumerating it
            // directly throws InvalidOperationException.
            foreach (USBDevice Device in this.ToList())
            {
                if (!Device.IsOnBus)
                {
                    this.Remove(Device);
                    // The event is raised after Remove, so handlers no longer find the device in
                    // the list.
                    OnDeviceRemoved(this, new USBDeviceArgs(Device));
                }
            }
            
        }
        
        
        protected void OnDeviceRemoved(object sender, USBDeviceArgs Args)
        {
            // The null check avoids a NullReferenceException when no handler is subscribed. The
            // event is always raised with this list as sender.
            if (DeviceRemoved != null)
                DeviceRemoved(this, Args);
        }


        protected void OnDeviceConnected(object sender, USBDeviceArgs Args)
        {
            if (DeviceConnected != null)
                DeviceConnected(this, Args);
        }


        /// <summary>
        /// Gets filtered USBDevices list.
        /// </summary>
        /// <returns></returns>
        protected List<USBDevice> GetFilteredUSBDevices()
        {
            // Get all device list
            List<USBDevice> allDevices = new List<USBDevice>();
            List<USBDevice> list = new List<USBDevice>();
            foreach (Guid guid in this.guid)
            {
                // A foreach variable cannot be passed by ref, so it is copied into a local first.
                Guid tempGuid = guid;
                allDevices.AddRange(GetBUSDevices(ref tempGuid, this.suppUSBDevices));
            }
            
            // Filter device to devices only which are on supported list
            foreach (USBDevice dev in allDevices)
            {
                SupportedUSBDevice suppDevice;
                if (IsBUSDeviceSupported(dev, out suppDevice))
                {
                    // Data is copied from the supported entry onto the matched device before it
                    // joins the result.
                    suppDevice.AssignDataToDevice(dev);
                    list.Add(dev);
                }
            }
            return list;
        }
        

        /// <summary>
        /// Returns true if BUSDevice is supported.
        /// </summary>
        /// <param name="dev"></param>
        /// <param name="suppDevice"></param>
        /// <returns></returns>
        private bool IsBUSDeviceSupported(USBDevice dev, out SupportedUSBDevice suppDevice)
        {
            suppDevice = null;
            
            // Search supported devices list if supplied device is there
            foreach (SupportedUSBDevice supp in suppUSBDevices)
            {
                // The first supported entry that matches wins. Later entries for the same VID and
                // PID are never checked.
                if (MatchDeviceVendorAndProduct(dev.DevicePath, supp.VID, supp.PID))
                {
                    // If a non-DFU entry matches but the device has no COM port (-1), the search
                    // goes on to the next entry.
                    if (supp.DFU || dev.COMPort != -1)  // DFU devices are supported always, COM devices must have COM port
                    {
                        // USB device vendor and product code matches the one on supported device list
                        suppDevice = supp;
                        return true;
                    }
                }
            }

            return false;
        }
        
        
        private static bool MatchDeviceVendorAndProduct(string DevicePath, uint VID, uint PID)
        {
            if (DevicePath != null)
            {
                // Each format uses only the argument its index names, as four-digit lowercase hex.
                // For example, VID 0x04D8 gives "vid_04d8" and PID 0x000A gives "pid_000a".
                string s1 = string.Format("vid_{0:x4}", VID, PID);
                string s2 = string.Format("pid_{1:x4}", VID, PID);
                // Both substrings must appear somewhere in the device path. Their order and
                // position are not checked.
                if ((DevicePath.IndexOf(s1) >= 0) && (DevicePath.IndexOf(s2) >= 0))
                    return true;
            }

            return false;
        }

        
        /// <summary>
        /// GetBUSDevices() returns a list of present devices which expose
        /// a device interface of the specified device interface class GUID.
        /// Each returned device carries its device path, COM port and serial number.
        /// </summary>
        /// <param name="Class"></param>
        /// <returns></returns>
        public static List<USBDevice> GetBUSDevices(ref Guid Class, SupportedUSBDeviceList SupportedDeviceList)
        {
            List<USBDevice> devices = new List<USBDevice>();

            // Get info set of all present devices with specified Device Class (DIGCF_PRESENT | DIGCF_DEVICEINTERFACE)
            IntPtr hInfoSet = Win32USB.SetupDiGetClassDevs(ref Class, null, IntPtr.Zero, 18u);
            try
            {
                // Variables
                Win32USB.DeviceInterfaceData interfaceData = CreateDeviceInterfaceData();     // Prepare Device Interface Data structure

                // Iterate through all device interface to get device list
                for (int iIndex = 0; Win32USB.SetupDiEnumDeviceInterfaces(hInfoSet, 0, ref Class, (uint)iIndex, ref interfaceData); iIndex++)
                {
                    // Create device path for device whose interface was enumerated
                    string path = GetDevicePath(hInfoSet, ref interfaceData);
                    // Interfaces whose path cannot be read are skipped rather than aborting the
                    // whole scan.
                    if (path != null)
                    {
                        // Create device information data structure as well
                        Win32USB.DeviceInfoData devInfoData = CreateDeviceInfoData();   // Prepare Device information data structure
                        // Get device information data structure
                        if (Win32USB.SetupDiEnumDeviceInfo(hInfoSet, (uint)iIndex, ref devInfoData))
                        {                            
                            // Create Bus device and add it to list
                            USBDevice busDevice = CreateUSBDevice(hInfoSet, ref interfaceData, ref devInfoData, path);
                            devices.Add(busDevice);
                        }
                    }
                }
            }
            finally
            {
                // The info set is released even if enumeration or device parsing throws.
                Win32USB.SetupDiDestroyDeviceInfoList(hInfoSet);
            }

            return devices;
        }


        /// <summary>
        /// Creates new USBDevice with all additional informations.
        /// </summary>
        /// <param name="hInfoSet"></param>
        /// <param name="InterfaceData"></param>
        /// <param name="DeviceInfoData"></param>
        /// <param name="DevicePath"></param>
        /// <returns></returns>
        private static USBDevice CreateUSBDevice(IntPtr hInfoSet, ref Win32USB.DeviceInterfaceData InterfaceData, ref Win32USB.DeviceInfoData DeviceInfoData, string DevicePath)
        {
            USBDevice newDevice = new USBDevice(DevicePath);

            // Port name and serial number are read from the same info set, so this must run before
            // the set is destroyed.
            newDevice.ParsePortName(hInfoSet, ref DeviceInfoData);
            newDevice.ParseSerialNumber(hInfoSet, ref DeviceInfoData);
            return newDevice;
        }


        private bool ContainsDevice(List<USBDevice> DeviceList, USBDevice Device, out USBDevice FoundDevice)
        {
            FoundDevice = null;

            foreach (USBDevice dev in DeviceList)
            {
                if (dev.CompareToDevice(Device))
                {
                    FoundDevice = dev;
                    return true;
                }
            }
            return false;
        }


        private static string GetDevicePath(IntPtr hInfoSet, ref Win32USB.DeviceInterfaceData InterfaceData)
        {
            uint size = 0;
            Win32USB.DeviceInterfaceDetailData interfaceDetailData = CreateDeviceInterfaceDetailData();

            // Get required buffer size
            if (!Win32USB.SetupDiGetDeviceInterfaceDetail(hInfoSet, ref InterfaceData, IntPtr.Zero, 0, ref size, IntPtr.Zero))            
            {
                // Get device path
                if (Win32USB.SetupDiGetDeviceInterfaceDetail(hInfoSet, ref  InterfaceData, ref interfaceDetailData, size, ref size, IntPtr.Zero))
                {
                    return interfaceDetailData.DevicePath;
                }
            }
            return null;
        }

        
        private static Win32USB.DeviceInfoData CreateDeviceInfoData()
        {
            Win32USB.DeviceInfoData DeviceInfoData = new Win32USB.DeviceInfoData();
            // SetupAPI checks the Size field against the structure size and rejects the call if it
            // does not match.
            DeviceInfoData.Size = (uint)Marshal.SizeOf(typeof(Win32USB.DeviceInfoData));
            return DeviceInfoData;
        }


        private static Win32USB.DeviceInterfaceData CreateDeviceInterfaceData()
        {
            Win32USB.DeviceInterfaceData DevInterfaceData = new Win32USB.DeviceInterfaceData();
            DevInterfaceData.Size = (uint)Marshal.SizeOf(typeof(Win32USB.DeviceInterfaceData));
            return DevInterfaceData;
        }


        // Prepares the Device Interface Detail structure 
        private static Win32USB.DeviceInterfaceDetailData CreateDeviceInterfaceDetailData()
        {
            Win32USB.DeviceInterfaceDetailData DevInterfacDetailData = new Win32USB.DeviceInterfaceDetailData();
            // The cbSize that SetupAPI expects for the detail structure depends on process
            // bitness, not on the managed structure's size.
            if (IntPtr.Size == 8)   /* 64 bit system */
            {
                // On 64-bit the DWORD plus one character is padded to 8 by 8-byte alignment.
                DevInterfacDetailData.Size = 8;
            }
            else    /* 32 bit system */
            {
                // On 32-bit this is a 4-byte DWORD followed by one character with no padding,
                // giving 5.
                DevInterfacDetailData.Size = 4 + 1;
            }   
            
            return DevInterfacDetailData;
        }
    }
}
