/*
 * Device contract that adds a COM port name and number to the base device data, plus the
 * named-group item contract.
 */
using FenteVo.Utils;


namespace FenteVo.WinSystem.SystemDevices
{
    public interface ISystemCOMPortDevice : ISystemDevice, ICustomNamedGroupItem
    {
        string PortName { get; set; }

        int PortNumber { get; set; }
    }
}
