/*
 * Keeps the configuration's parameters in file order. They are built from the binary configuration
 * in two passes, or from XML children. The binary load first reads one 16-bit number per parameter
 * from a search table. It then reads the full records from a separate block in the same order, so
 * number i and record i describe the same parameter.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgParameters : List<CfgParameter>
    {
        private InteliNanoCfg parent;

        public CfgParameters(InteliNanoCfg Parent)
        {
            parent = Parent;
        }

        /// <summary>Finds parameter with given number</summary>
        /// <param name="Number">Requested number</param>
        /// <returns>Parameter with given number or null if the parameter has not been found.</returns>
        public CfgParameter Find(ushort Number)
        {
            // Linear search. The first parameter with the number wins, so a duplicate hides later
            // ones; null when none matches.
            foreach (CfgParameter Parameter in this)
            {
                if (Parameter.Number == Number)
                    return Parameter;
            }
            return null;
        }

        public void ReadFromStream(MemoryStream cfgStream, CfgTerminalHeader terminalHeader)
        {
            // Both positions are absolute offsets taken from the terminal header. The reader
            // advances the stream by two bytes per number.
            cfgStream.Position = terminalHeader.ParametersSearchOffset;
            BinaryReader reader = new BinaryReader(cfgStream);
            for (int i = 0; i < terminalHeader.ParametersCount; i++)
            {
                CfgParameter parameter = new CfgParameter(this);
                parameter.Number = reader.ReadUInt16();
                this.Add(parameter);
            }

            cfgStream.Position = terminalHeader.ParametersOffset;
            // Records are read into entries from index 0 over the whole list. Loading into a
            // non-empty list therefore assigns the first records to the entries that were already
            // there.
            for (int i = 0; i < this.Count; i++)
            {
                this[i].ReadFromStream(cfgStream);
            }
        }

        public void ReadFromXml(XmlNode Node)
        {
            // Each child node becomes a parameter in document order, without checking its name.
            for (XmlNode parameterNode = Node.FirstChild; parameterNode != null; parameterNode = parameterNode.NextSibling)
            {
                CfgParameter parameter = new CfgParameter(this);
                parameter.ReadFromXml(parameterNode);
                this.Add(parameter);
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Parameters");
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
                return this.parent;
            }
        }
    }
}
