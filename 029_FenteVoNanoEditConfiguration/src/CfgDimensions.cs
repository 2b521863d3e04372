/*
 * Holds the configuration's dimension list, filled either from the binary table located by the
 * terminal header or from XML children, and saved inside a Dimensions element.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgDimensions : List<CfgDimension>
    {
        InteliNanoCfg parent;

        public CfgDimensions(InteliNanoCfg Parent)
        {
            parent = Parent;
        }

        public void ReadFromStream(MemoryStream cfgStream, CfgTerminalHeader terminalHeader)
        {
            // Seeks to the table offset first. Entries are added in read order, so their list
            // positions are the indexes that CfgCommunicationObject uses with Cfg.Dimensions.
            cfgStream.Position = terminalHeader.DimensionOffset;
            for (int i = 0; i < terminalHeader.DimensionCount; i++)
            {
                CfgDimension sensor = new CfgDimension(this);
                sensor.ReadFromStream(cfgStream);
                this.Add(sensor);
            }
        }

        public void ReadFromXml(XmlNode Node)
        {
            // Each child node becomes one dimension, in document order.
            for (XmlNode tmp = Node.FirstChild; tmp != null; tmp = tmp.NextSibling)
            {
                CfgDimension sensor = new CfgDimension(this);
                sensor.ReadFromXml(tmp);
                this.Add(sensor);
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Dimensions");
            {
                for (int i = 0; i < Count; i++)
                {
                    this[i].SaveToXml(Writer);
                }
            }
            Writer.WriteEndElement();
        }
    }
}
