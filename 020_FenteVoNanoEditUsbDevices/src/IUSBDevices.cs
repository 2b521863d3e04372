/*
 * Declares what a USB device tracker exposes: its device list, connect and remove events, a
 * selected device with a change event, a method taking a file name, and icon settings.
 */
using System.Collections.Generic;

namespace FenteVo.NanoEdit.UsbDevices
{
    /// <summary>
    /// Interface.
    /// </summary>
    public interface IUSBDevices
    {
        List<USBDevice> Devices { get; }
        event USBDeviceDelegate DeviceConnected;
        event USBDeviceDelegate DeviceRemoved;

        USBDevice SelectedDevice { get; set; }
        event USBDeviceDelegate SelectedDeviceChanged;

        void LoadSupportedDevicesFromXML(string FileName);

        // Icons
        System.Drawing.Size IconSize { get; set; }
        string IconsDir { get; set; }
    }
}
