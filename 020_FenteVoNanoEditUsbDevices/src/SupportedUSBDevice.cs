using System;
using System.Collections.Generic;
using System.Xml;

namespace FenteVo.NanoEdit.UsbDevices
{
    /// <summary>
    /// A supported device type: vendor and product ID, and whether it is the DFU (firmware
    /// download) mode of the controller.
    /// </summary>
    public class SupportedUSBDevice
    {
        public uint VID { get; set; }

        public uint PID { get; set; }

        public bool DFU { get; set; }

        public void AssignDataToDevice(USBDevice device)
        {
            device.DFU = DFU;
        }
    }

    /// <summary>
    /// The supported devices, read from USBDevices.xml:
    /// &lt;USBDevices&gt;&lt;USBDevice VID="0x1CC9" PID="0x0016" DFU="true"/&gt;…&lt;/USBDevices&gt;
    /// </summary>
    public class SupportedUSBDeviceList : List<SupportedUSBDevice>
    {
        public void LoadFromXML(string fileName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(fileName);
            Clear();
            foreach (XmlElement element in document.SelectNodes("/USBDevices/USBDevice"))
            {
                Add(new SupportedUSBDevice
                {
                    VID = Convert.ToUInt32(element.GetAttribute("VID"), 16),
                    PID = Convert.ToUInt32(element.GetAttribute("PID"), 16),
                    DFU = element.GetAttribute("DFU") == "true"
                });
            }
        }
    }
}
