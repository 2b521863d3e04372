/*
 * Callback type that the class enumeration invokes once for each device it reads.
 */
namespace FenteVo.WinSystem.SystemDevices
{
    public delegate void SystemDeviceEntryHandler(SystemDeviceEntryArgs args);

}
