/*
 * Names the device operation that failed: locating the root devnode, re-enumerating it, or calling
 * the class installer.
 */
namespace FenteVo.WinSystem.SystemDevices
{
    public enum SystemDeviceExceptionType
    {
        LocateRootDevnode,
        ReenumerateRootDevnode,
        SetupDiCallClassInstaller
    }
}
