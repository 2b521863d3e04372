/*
 * Holds an ordered list of raw data items that belong to one archive. The list is filled either
 * from XML DataItem elements or by appending byte arrays. Subclasses decide which communication
 * object each item position maps to, so an item's index in this list is also its link to its
 * description in the configuration.
 */
using System.Collections.Generic;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public abstract class CfgData : List<CfgDataItem>
    {
        private InteliNanoArchive parent;

        public CfgData(InteliNanoArchive parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Maps an item position to its communication object. The subclasses shown here return null
        /// when the index lies outside their configuration list.
        /// </summary>
        public abstract CfgCommunicationObject GetCommunicationObject(int index);

        public virtual void ReadFromXml(XmlNode dataNode)
        {
            // Only DataItem element children are taken, so comments and whitespace nodes are
            // skipped. This includes the comments that CfgDataItem.SaveToXml writes. Document
            // order becomes list order.
            for (XmlNode node = dataNode.FirstChild; node != null; node = node.NextSibling)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "DataItem")
                {
                    CfgDataItem item = new CfgDataItem(this);
                    item.ReadFromXml(node);
                    this.Add(item);
                }
            }
        }

        public virtual void SaveToXml(XmlWriter writer)
        {
            for (int i = 0; i < this.Count; i++)
                this[i].SaveToXml(writer);
        }

        public void AddRawData(byte[] data)
        {
            CfgDataItem item = new CfgDataItem(this);
            item.RawData = data;
            this.Add(item);
        }

        public InteliNanoArchive Archive
        {
            get
            {
                return this.parent;
            }
        }
    }
}
