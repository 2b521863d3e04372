/*
 * Archive data for parameters. Items are matched by position to the configuration's parameter list
 * and kept in XML inside a Parameters element.
 */
using System;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgParametersData : CfgData
    {
        public CfgParametersData(InteliNanoArchive parent)
            : base(parent)
        {
        }

        public override CfgCommunicationObject GetCommunicationObject(int index)
        {
            // Positions past the parameter list give null, which CfgDataItem.SaveToXml handles by
            // omitting its comment.
            if (index >= 0 && index < Archive.Cfg.Parameters.Count)
            {
                return Archive.Cfg.Parameters[index];
            }
            return null;
        }

        public override void ReadFromXml(XmlNode parametersNode)
        {
            // Looks for a Parameters child of the given node. If there is none, nothing is loaded
            // and the list stays as it was.
            XmlNode node = parametersNode.SelectSingleNode("Parameters");
            if (node != null)
            {
                base.ReadFromXml(node);
            }
        }

        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Parameters");
            base.SaveToXml(writer);
            writer.WriteEndElement();
        }
    }
}
