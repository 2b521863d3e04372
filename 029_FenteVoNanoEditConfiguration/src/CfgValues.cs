/*
 * Keeps the configuration's values in file order and loads them from the binary configuration in
 * two passes, or from XML children. The first pass reads ValuesCount 16-bit numbers from the
 * search table and creates a value for each. The second pass seeks to the record block and fills
 * the same values in the same order.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgValues : List<CfgValue>
    {
        private InteliNanoCfg parent;

        public CfgValues(InteliNanoCfg Parent)
        {
            parent = Parent;
        }

        /// <summary>Finds value with given number</summary>
        /// <param name="Number">Requested number</param>
        /// <returns>Value with given number or null if the value has not been found.</returns>
        public CfgValue Find(ushort Number)
        {
            foreach (CfgValue Value in this)
            {
                // Linear search. The first value with the number wins; null when none matches.
                if (Value.Number == Number)
                    return Value;
            }
            return null;
        }

        public void ReadFromStream(MemoryStream cfgStream, CfgTerminalHeader terminalHeader)
        {
            // Offsets from the terminal header are absolute stream positions.
            cfgStream.Position = terminalHeader.ValuesSearchOffset;
            BinaryReader reader = new BinaryReader(cfgStream);
            for (int i = 0; i < terminalHeader.ValuesCount; i++)
            {
                this.Add(new CfgValue(this, reader.ReadUInt16()));
            }

            cfgStream.Position = terminalHeader.ValuesOffset;
            // Runs over the whole list from index 0, so records land on the right values only if
            // the list started empty.
            for (int i = 0; i < this.Count; i++)
            {
                this[i].ReadFromStream(cfgStream);
            }
        }

        public void ReadFromXml(XmlNode Node)
        {
            // Each child node becomes a value in document order, without checking its name.
            for (XmlNode child = Node.FirstChild; child != null; child = child.NextSibling)
            {
                CfgValue Value = new CfgValue(this);
                Value.ReadFromXml(child);
                this.Add(Value);
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Values");
            for (int i = 0; i < this.Count; i++)
            {
                this[i].SaveToXml(Writer);
            }
            Writer.WriteEndElement();
        }

        public InteliNanoCfg Cfg
        {
            get
            {
                return parent;
            }
        }
    }
}
