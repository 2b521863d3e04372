namespace FenteVo.WinSystem.SystemDevices
{
    public class SystemDevice : ISystemDevice
    {
        public SystemDevice(string instanceID)
        {
            InstanceID = instanceID;
        }

        public string InstanceID { get; private set; }

        public Win32.DriverInfoData DriverInfoData { get; set; }

        public string DeviceDescription { get; set; }
    }
}
