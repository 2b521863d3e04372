/*
 * Holds one configuration feature as an id and a 16-bit value. It is read from a binary table or
 * from XML and written back to XML, where the value is kept as hexadecimal text.
 */
using System;
using System.IO;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgConfigFeature
    {
        public byte Id
        {
            get;
            set;
        }
        public ushort Value
        {
            get;
            set;
        }

        private CfgConfigFeatures parent;

        public CfgConfigFeature(CfgConfigFeatures Parent)
        {
            parent = Parent;
        }

        /// <summary>
        /// Each record is four bytes: the id, one skipped byte, then the value in the little-endian
        /// order that BinaryReader uses.
        /// </summary>
        public void ReadFromStream(MemoryStream CfgStream)
        {
            BinaryReader tmpReader = new BinaryReader(CfgStream);
            Id = tmpReader.ReadByte();
            tmpReader.ReadByte();
            Value = tmpReader.ReadUInt16();
        }

        public void ReadFromXml(XmlNode Node)
        {
            Id = XmlConvert.ToByte(Node.Attributes["Id"].Value);
            // Value is parsed in base 16 to match SaveToXml; for example, "302" gives 0x0302.
            Value = Convert.ToUInt16(Node.Attributes["Value"].Value, 16);
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("ConfigFeature");
            writer.WriteAttributeString("Id", XmlConvert.ToString(Id));
            writer.WriteAttributeString("Value", Convert.ToString(Value, 16));
            writer.WriteEndElement();
        }
    }
}
