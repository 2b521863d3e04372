/*
 * Walks Windows SetupAPI device information sets for a device class and turns each device that has
 * a PortName registry value into a SystemCOMPortDevice. EnumerateClassSystemDeviceList is the loop
 * that the listing, lookup and removal methods go through. It hands each device to a callback,
 * which can stop the walk through args.Cancel, and it destroys the info set afterward. The
 * Configuration Manager rescan and the parsing of port numbers from names such as COM3 complete
 * the set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Security;
using Microsoft.Win32;

namespace FenteVo.WinSystem.SystemDevices
{
    public class SystemDevices
    {
        #region Public methods

        /// <summary>
        /// Enumerates system devices for specified class by calling stated function for every device. Can be canceled by the function.
        /// </summary>
        public static void EnumerateClassSystemDeviceList(Guid guid, SystemDeviceEntryHandler deviceEntry, String enumerator = "", UInt32 flags = 0)
        {
            // Reused for every device. Each callback gets a string copy through ToString, so the
            // next iteration overwriting the buffer leaves earlier args intact.
            StringBuilder deviceInstanceID = new StringBuilder();
            // flags go unchanged to SetupDiGetClassDevs and decide which devices of the class the
            // set contains.
            IntPtr deviceInfoSet = Win32.SetupDiGetClassDevs(ref guid, IntPtr.Zero, IntPtr.Zero, flags);
            try
            {
                Win32.DeviceInfoData da;
                da = new Win32.DeviceInfoData();
                // SetupAPI checks Size against the structure, so it is set once here and the
                // struct is then reused for every index.
                da.Size = (UInt32)Marshal.SizeOf(typeof(Win32.DeviceInfoData));

                UInt32 i = 0;
                // Returns false once the index passes the last device, which ends the loop. An
                // empty set never enters it.
                bool next = Win32.SetupDiEnumDeviceInfo(deviceInfoSet, i, ref da);
                while (next)
                {
                    // Devices whose instance ID cannot be read are skipped. A null handler walks
                    // the set without doing anything.
                    if (GetDeviceInstanceID(deviceInfoSet, ref da, deviceInstanceID) && (deviceEntry != null))
                    {
                        // args carries the raw info set handle, which the finally below destroys,
                        // so a handler must finish with it before returning.
                        SystemDeviceEntryArgs args = new SystemDeviceEntryArgs(deviceInfoSet, da, deviceInstanceID.ToString());
                        deviceEntry(args);
                        if (args.Cancel)
                            break;

                    }
                    i++;
                    next = Win32.SetupDiEnumDeviceInfo(deviceInfoSet, i, ref da);
                }

            }
            finally
            {
                // Also runs when a handler throws, as PerformFunctionOnDevice does, so the info
                // set is released on every exit.
                Win32.SetupDiDestroyDeviceInfoList(deviceInfoSet);
            }

        }

        /// <summary>
        /// Enumerates connected system COM port devices.
        /// </summary>
        public static SystemCOMPortDeviceList GetClassSystemCOMPortDeviceList(Guid guid, bool readDriverInfo = false, UInt32 flags = 0)
        {
            SystemCOMPortDeviceList deviceList = new SystemCOMPortDeviceList();

            // Enumerate system devices using GUID specified (e.g. Ports GUID 4D36E978-E325-11CE-BFC1-08002BE10318)
            EnumerateClassSystemDeviceList(guid, (args) =>
            {
                // Must be set before CreateSystemCOMPortDevice runs, because that method reads it
                // to decide whether to query driver info.
                args.ReadDriverInfoData = readDriverInfo;
                ISystemCOMPortDevice entry = CreateSystemCOMPortDevice(args);

                // Null means the device has no PortName value, so devices of the class that are
                // not ports are left out.
                if (entry != null)
                {
                    deviceList.Add(entry);
                }
            }, flags: flags);

            return deviceList;
        }
        /// <summary>
        /// Builds a COM port device from one enumeration entry. Returns null when the device has no
        /// PortName registry value.
        /// </summary>
        public static ISystemCOMPortDevice CreateSystemCOMPortDevice(SystemDeviceEntryArgs deviceEntry)
        {
            // Copied to a local because the helpers take the struct by ref, and a property value
            // cannot be passed that way.
            Win32.DeviceInfoData da = deviceEntry.DeviceInfoData;

            // Read port name
            StringBuilder portName = new StringBuilder();

            ISystemCOMPortDevice deviceEntryInstance = null;

            if (GetDevicePortName(deviceEntry.InfoSet, ref da, portName))
            {
                // Read device description
                Win32.DriverInfoData diData;
                string deviceDescription = String.Empty;
                // The result is ignored. On failure GetDeviceProperty leaves the description as
                // String.Empty.
                GetDeviceProperty(deviceEntry.InfoSet, ref da, (UInt32)Win32.RegistryProperty.DeviceDescription, out deviceDescription);

                deviceEntryInstance = new SystemCOMPortDevice(deviceEntry.DeviceInstanceID, deviceDescription, portName.ToString());

                // Driver info is fetched only when the entry asks for it. If no compatible driver
                // is found, DriverInfoData stays unset.
                if (deviceEntry.ReadDriverInfoData && GetDeviceDriverInfoData(deviceEntry.InfoSet, da, out diData))
                {
                    deviceEntryInstance.DriverInfoData = diData;
                }
            }

            return deviceEntryInstance;

        }

        public static SystemCOMPortDeviceList GetPORTSDeviceList(bool readDriverInfo = false, UInt32 flags = 0)
        {
            // Same as GetClassSystemCOMPortDeviceList, using the Ports device class GUID.
            return GetClassSystemCOMPortDeviceList(Win32.GetPORTSClassGuid(), readDriverInfo, flags);
        }

        public static SystemCOMPortDeviceGroupList ConvertToSystemCOMPortDeviceGroupListByPortNumber(SystemCOMPortDeviceList allDeviceList)
        {
            SystemCOMPortDeviceGroupList deviceList = new SystemCOMPortDeviceGroupList();

            // The groups are built from allDeviceList, and each SystemCOMPortDevice exposes its
            // PortName string as its GroupName.
            return (SystemCOMPortDeviceGroupList)deviceList.CreateNamedGroupList(allDeviceList);
        }

        /// <summary>
        /// Builds the compatible-driver list and returns true with the entry at index 0 filled in.
        /// Returns false if the list cannot be built or holds no driver.
        /// </summary>
        public static bool GetDeviceDriverInfoData(IntPtr hInfoSet, Win32.DeviceInfoData deviceInfoData, out Win32.DriverInfoData deviceDriverInfoData)
        {
            deviceDriverInfoData = new Win32.DriverInfoData();
            // SetupAPI checks Size, so it must be set before SetupDiEnumDriverInfo fills the
            // struct.
            deviceDriverInfoData.Size = (UInt32)Marshal.SizeOf(typeof(Win32.DriverInfoData));

            if (Win32.SetupDiBuildDriverInfoList(hInfoSet, ref deviceInfoData, Win32.DriverType.SPDIT_COMPATDRIVER))
            {
                UInt32 i = 0;
                // For first driver node on the list
                while (Win32.SetupDiEnumDriverInfo(hInfoSet, ref deviceInfoData, Win32.DriverType.SPDIT_COMPATDRIVER, i, ref deviceDriverInfoData))
                {
                    return true;
                }
            }

            return false;            
        }

        /// <summary>
        /// Reads the PortName value, for example COM3, from the device's hardware registry key.
        /// Returns false if the key cannot be opened or the value is missing.
        /// </summary>
        public static bool GetDevicePortName(IntPtr hInfoSet, ref Win32.DeviceInfoData deviceInfoData, StringBuilder portName)
        {
            IntPtr ptrKey = Win32.SetupDiOpenDevRegKey(hInfoSet, ref deviceInfoData, (uint)Win32.DeviceInfoSetRegistry.DICS_FLAG_GLOBAL, 0, (uint)Win32.DeviceInfoSetRegistryType.DIREG_DEV, 1);
            if (ptrKey == Win32.INVALID_HANDLE_VALUE)
                return false;
            try
            {
                UInt32 type = 0;
                UInt32 size = 0;
                // The first call passes a null buffer to learn the value's size in bytes. The
                // second call reads into a buffer at least that large.
                if (Win32.RegQueryValueEx(ptrKey, "PortName", 0, out type, null, ref size) == (UInt32)Win32.ErrorCode.ERROR_SUCCESS)
                {
                    portName.EnsureCapacity((int)size);
                    return (Win32.RegQueryValueEx(ptrKey, "PortName", 0, out type, portName, ref size) == (UInt32)Win32.ErrorCode.ERROR_SUCCESS);
                }
            }
            finally
            {
                // Closes the key whether or not the reads succeed. The early return above skips
                // this because no key was opened.
                Win32.RegCloseKey(ptrKey);
            }
            return false;
        }

        /// <summary>
        /// Reads a string property into a 256-character buffer. On failure it returns false and
        /// leaves devicePropertyValue empty.
        /// </summary>
        public static bool GetDeviceProperty(IntPtr hInfoSet, ref Win32.DeviceInfoData deviceInfoData, UInt32 deviceRegistryProperty, out String devicePropertyValue)
        {
            UInt32 propRegDataType;
            UInt32 reqestedSize;

            devicePropertyValue = String.Empty;

            StringBuilder propertyValueBuffer = new StringBuilder(256);

            bool found = Win32.SetupDiGetDeviceRegistryProperty(hInfoSet, ref deviceInfoData,
                    (uint)deviceRegistryProperty, out propRegDataType, propertyValueBuffer,
                    (uint)propertyValueBuffer.Capacity, out reqestedSize);
            if (!found)
            {
                return false;
            }

            devicePropertyValue = propertyValueBuffer.ToString();

            return true;
        }

        /// <summary>
        /// The first call, with a zero buffer size, only reports the needed length in reqSize, and
        /// its result is discarded. The second call fills instanceID.
        /// </summary>
        public static bool GetDeviceInstanceID(IntPtr hInfoSet, ref Win32.DeviceInfoData deviceInfoData, StringBuilder instanceID)
        {
            Int32 reqSize;

            Win32.SetupDiGetDeviceInstanceId(hInfoSet, ref deviceInfoData, instanceID, 0, out reqSize);
            instanceID.EnsureCapacity(reqSize);

            return Win32.SetupDiGetDeviceInstanceId(hInfoSet, ref deviceInfoData, instanceID, reqSize, out reqSize);
        }


        #region Service methods

        /// <summary>
        /// Calls deviceEntry for the first device of the class whose instance ID matches exactly,
        /// case-sensitively, and then stops. If nothing matches, deviceEntry is never called.
        /// </summary>
        public static void GetClassDeviceEntry(string deviceInstanceID, SystemDeviceEntryHandler deviceEntry, Guid guid, string enumerator = "", uint flags = 0)
        {
            EnumerateClassSystemDeviceList(guid, (args) =>
            {
                if (args.DeviceInstanceID.Equals(deviceInstanceID))
                {
                    if (deviceEntry != null)
                    {
                        deviceEntry(args);
                    }

                    // Set after the handler runs, so the walk stops at the first match whatever
                    // the handler does.
                    args.Cancel = true;
                }
            }, enumerator, flags);
        }

        public static void GetPORTSDeviceEntry(string deviceInstanceID, SystemDeviceEntryHandler deviceEntry, string enumerator = "", uint flags = 0)
        {
            // Only devices of the Ports class can be found through this method.
            Guid guid = Win32.GetPORTSClassGuid();
            GetClassDeviceEntry(deviceInstanceID, deviceEntry, guid, enumerator, flags);
        }

        /// <summary>
        /// Asks the Configuration Manager to re-enumerate the device tree from its root, so that
        /// newly attached devices are detected.
        /// </summary>
        public static void ConfigurationManagerScanForNewDevices()
        {
            int devInst = 0;

            // A null device ID locates the root devnode. Any nonzero CONFIGRET result counts as
            // failure.
            if (Win32.CM_Locate_DevNodeA(ref devInst, null, 0) != 0)
            {
                throw new SystemDeviceException(SystemDeviceExceptionType.LocateRootDevnode);
            }

            if (Win32.CM_Reenumerate_DevNode(devInst, 0) != 0)
            {
                throw new SystemDeviceException(SystemDeviceExceptionType.ReenumerateRootDevnode);
            }
        }

        /// <summary>
        /// Only the Ports class is searched, so an ID from another class removes nothing and raises
        /// no error.
        /// </summary>
        public static void RemoveDevice(string deviceInstanceID)
        {
            PerformFunctionOnDevice(deviceInstanceID, Win32.DeviceFunction.Remove);
        }

        private static void PerformFunctionOnDevice(string deviceInstanceID, Win32.DeviceFunction function)
        {
            GetPORTSDeviceEntry(deviceInstanceID, (args) =>
            {
                Win32.DeviceInfoData da = args.DeviceInfoData;
                // Thrown inside the enumeration callback with the Win32 error code. It propagates
                // out after the info set is destroyed.
                if (!Win32.SetupDiCallClassInstaller((uint)function, args.InfoSet, ref da))
                {
                    throw new SystemDeviceException(SystemDeviceExceptionType.SetupDiCallClassInstaller, Marshal.GetLastWin32Error());
                }
            });
        }
        #endregion Service methods

        #endregion Public methods
    }

    /// <summary>
    /// A device with a port name and the number parsed from that name. The port name also serves as
    /// the device's group name.
    /// </summary>
    public class SystemCOMPortDevice : SystemDevice, ISystemCOMPortDevice
    {        
        #region ISystemCOMPortDevice Members

        public SystemCOMPortDevice(string instanceID, string description, string portName)
            : base(instanceID)
        {
            DeviceDescription = description;
            PortName = portName;
            // Must come after the PortName assignment. PortNumber is computed only here, so
            // setting PortName later does not update it.
            PortNumber = ParsePortNumber(PortName);
        }

        public string PortName { get; set; }

        public int PortNumber { get; set; }

        /// <summary>
        /// Case-insensitive through ToLower. "COM12" becomes "com12", matches, and Substring(3)
        /// gives 12. "LPT1" fails the regex, and a bare "COM" matches but parses an empty string;
        /// both return -1.
        /// </summary>
        private int ParsePortNumber(string portName)
        {            
            String matchCOMPort = @"^com\d*";

            Regex rx = new Regex(matchCOMPort);

            if(rx.IsMatch(portName.ToLower()))
            {
                int parsedPortNumber = -1;

                if(int.TryParse(portName.Substring(3), out parsedPortNumber))
                {
                    return parsedPortNumber;
                }
            }

            return -1;            
        }

        #endregion
        #region ICustomNamedGroupItem Members
        /// <summary>
        /// Groups are keyed on the full port name string, not on PortNumber.
        /// </summary>
        public string GroupName
        {
            get
            {
                return this.PortName;

            }
        }
        #endregion
    }
}
