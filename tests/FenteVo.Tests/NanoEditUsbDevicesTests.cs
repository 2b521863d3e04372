/*
 * Checks USBDeviceList against a device file named by NANOUSB_DEVICES, in which each line holds a
 * class GUID, vendor ID, product ID, serial number, and a COM port or a dash. Supported devices
 * come from USBDevices.xml, which lists vendor and product pairs and whether each is DFU.
 * UpdateDeviceList rereads the file and raises DeviceConnected and DeviceRemoved for differences
 * since the previous call, and enumerating the list yields the current devices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.NanoEdit.UsbDevices;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// Device enumeration through the SetupAPI stand-in (stubs/NanoUsbSetupApi): the connected
    /// devices are the lines of the file that NANOUSB_DEVICES names.
    /// </summary>
    public class NanoEditUsbDevicesTests
    {
        /// <summary>
        /// Every device line starts with one of these two class GUIDs, and the list is built for
        /// both.
        /// </summary>
        private const string ComPorts = "{86e0d1e0-8089-11d0-9ce4-08003e301f73}";
        private const string DfuDevices = "{a5dcbf10-6530-11d2-901f-00c04fb951ed}";

        [Fact]
        public void ConnectedSupportedDevicesAreListedAndChangesRaiseEvents()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nanousb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string devices = Path.Combine(dir, "devices.txt");
                Environment.SetEnvironmentVariable("NANOUSB_DEVICES", devices);
                File.WriteAllText(Path.Combine(dir, "USBDevices.xml"),
                    "<USBDevices><USBDevice VID=\"0x1CC9\" PID=\"0x0015\" DFU=\"false\"/>" +
                    "<USBDevice VID=\"0x1CC9\" PID=\"0x0016\" DFU=\"true\"/></USBDevices>");
                var supported = new SupportedUSBDeviceList();
                supported.LoadFromXML(Path.Combine(dir, "USBDevices.xml"));
                // The class GUIDs are passed in the same order as the lines that use them.
                var list = new USBDeviceList(new[] { new Guid(ComPorts), new Guid(DfuDevices) }, supported);
                var events = new List<string>();
                list.DeviceConnected += (s, e) => events.Add("+" + e.Device.SerialNumber);
                list.DeviceRemoved += (s, e) => events.Add("-" + e.Device.SerialNumber);

                File.WriteAllLines(devices, new[]
                {
                    ComPorts + " 0x1cc9 0x0015 1002 COM5",
                    ComPorts + " 0x1cc9 0x0015 1003 -",
                    ComPorts + " 0x0403 0x6001 A1 COM3",
                    DfuDevices + " 0x1cc9 0x0016 1004 -",
                });
                // Only 1002 and 1004 are expected: the 0x0403/0x6001 device is not in
                // USBDevices.xml, and 1003, with a dash for its port, is not expected either.
                list.UpdateDeviceList();
                Assert.Equal(new[] { "+1002", "+1004" }, events);
                // COMPort is the number after COM, and -1 for the DFU device, which has no port.
                Assert.Equal(new[] { "1002 5 False", "1004 -1 True" }, list.Select(d => d.SerialNumber + " " + d.COMPort + " " + d.DFU));

                events.Clear();
                File.WriteAllLines(devices, new[] { DfuDevices + " 0x1cc9 0x0016 1004 -", ComPorts + " 0x1cc9 0x0015 1005 COM7" });
                list.UpdateDeviceList();
                // A second update with the file unchanged must raise no more events.
                list.UpdateDeviceList();
                // Within one update, the connect event comes before the remove event, and the list
                // keeps 1004 ahead of the new 1005.
                Assert.Equal(new[] { "+1005", "-1002" }, events);
                Assert.Equal(new[] { "1004", "1005" }, list.Select(d => d.SerialNumber));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
