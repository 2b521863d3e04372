/*
 * Holds one firmware data block read from an XML element: two area attributes are turned into
 * bytes by InputFormat.ToByte, and the element's text is decoded from Base64 into Data.
 */
using FenteVo.Cooperation;
using System;
using System.Xml.Linq;

namespace FenteVo.Communication.Core.Programming
{
    class Firmware
    {
        public byte? DeviceIdentification { get; internal set; }
        public byte RegionType { get; internal set; }
        public byte RegionCategory { get; internal set; }
        public byte[] Data { get; internal set; }

        public byte? InstanceIdentification { get; internal set; }

        public void ReadFromXElement(XElement element)
        {
            DeviceIdentification = element.Attribute(XName.Get("DeviceIdentification")).AsByte();
            // Category comes from ProgrammedAreaClass and type from ProgrammedAreaType; if either
            // attribute is absent, Attribute returns null and reading Value throws.
            RegionCategory = InputFormat.ToByte(element.Attribute(XName.Get("ProgrammedAreaClass")).Value);
            RegionType = InputFormat.ToByte(element.Attribute(XName.Get("ProgrammedAreaType")).Value);
            Data = Convert.FromBase64String(element.Value);
        }
    }
}
