using System.Collections.Generic;
using FenteVo.Utils;

namespace FenteVo.WinSystem.SystemDevices
{
    public class SystemCOMPortDeviceList : List<ISystemCOMPortDevice>
    {
        public SystemCOMPortDeviceList()
        {
        }

        public SystemCOMPortDeviceList(SystemCOMPortDeviceList deviceList)
            : base(deviceList)
        {
        }

        public ISystemCOMPortDevice FindDeviceByDeviceID(string deviceInstanceID)
        {
            return Find(device => device.InstanceID == deviceInstanceID);
        }

        /// <summary>
        /// Groups the devices by port name.
        /// </summary>
        public SystemCOMPortDeviceGroupList ConvertToSystemCOMPortDeviceGroupList()
        {
            return SystemDevices.ConvertToSystemCOMPortDeviceGroupListByPortNumber(this);
        }
    }

    /// <summary>
    /// Devices that share one port name.
    /// </summary>
    public class SystemCOMPortDeviceGroup : CustomNamedGroup<ISystemCOMPortDevice>
    {
        public SystemCOMPortDeviceGroup(string groupName)
            : base(groupName)
        {
        }
    }

    public class SystemCOMPortDeviceGroupList : CustomNamedGroupList<SystemCOMPortDeviceGroup, ISystemCOMPortDevice>
    {
        protected override SystemCOMPortDeviceGroup CreateGroup(string groupName)
        {
            return new SystemCOMPortDeviceGroup(groupName);
        }
    }
}
