/*
 * Common data for one device: its instance ID, driver info and description. Only the instance ID
 * is read-only.
 */
namespace FenteVo.WinSystem.SystemDevices
{
    public interface ISystemDevice
    {
        string InstanceID { get; }

        Win32.DriverInfoData DriverInfoData { get; set; }

        string DeviceDescription { get; set; }
    }
}
