/*
 * Represents one state entry as a single byte. It is read from one byte of the binary stream or
 * from a hexadecimal XML attribute, and written back as two uppercase hex digits. Its position and
 * its archive come from the owning CfgStates list.
 */
using System;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgState
    {
        private CfgStates parent;

        public CfgState(CfgStates parent)
        {
            this.parent = parent;
        }

        public void ReadFromStream(MemoryStream cfgStream)
        {
            BinaryReader reader = new BinaryReader(cfgStream);
            this.RawData = reader.ReadByte();
        }

        public void ReadFromXml(XmlNode node)
        {
            // Parsed as base 16 to match the format used on save, e.g. "1F" gives 31.
            this.RawData = Convert.ToByte(node.Attributes["RawData"].Value, 16);
        }

        public virtual void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("State");
            // Always two uppercase hex digits, e.g. 10 is written as "0A".
            writer.WriteAttributeString("RawData", string.Format("{0:X2}", this.RawData));
            writer.WriteEndElement();
        }

        /// <summary>Coding of strings grouping in state.</summary>
        public byte RawData { get; set; }

        public int Index
        {
            get
            {
                return this.parent.IndexOf(this);
            }
        }

        public InteliNanoArchive Archive
        {
            get
            {
                return this.parent.Archive;
            }
        }
    }
}
