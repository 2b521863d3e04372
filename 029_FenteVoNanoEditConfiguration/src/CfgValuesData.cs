/*
 * Archive data for values. Items are paired by position with the configuration's value list and
 * kept in XML inside a Values element.
 */
using System;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgValuesData : CfgData
    {
        public CfgValuesData(InteliNanoArchive parent)
            : base(parent)
        {
        }

        public override CfgCommunicationObject GetCommunicationObject(int index)
        {
            // Out-of-range positions return null, and CfgDataItem.SaveToXml then omits its
            // comment.
            if (index >= 0 && index < Archive.Cfg.Values.Count)
            {
                return Archive.Cfg.Values[index];
            }
            return null;
        }

        public override void ReadFromXml(XmlNode valuesNode)
        {
            // A node without a Values child loads nothing and leaves the list unchanged.
            XmlNode node = valuesNode.SelectSingleNode("Values");
            if (node != null)
            {
                base.ReadFromXml(node);
            }
        }

        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Values");
            base.SaveToXml(writer);
            writer.WriteEndElement();
        }
    }
}
