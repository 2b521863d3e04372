/*
 * Holds an archive's history records, read from a binary block of fixed ten-byte records or from a
 * History XML element, and written back as the same element.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class History:List<HistoryItem>
    {
        InteliNanoArchive parent;

        /// <summary>
        /// Length of the item in bytes
        /// </summary>
        public ushort ItemSize { get { return 10; } }

        public History(InteliNanoArchive parent)
        {
            this.parent=parent;
        }

        public void ReadFromStream(MemoryStream historyStream)
        {
            // Reading always starts at the beginning of the stream.
            historyStream.Position = 0;
            // Only whole records are read: a 25-byte stream gives 2 records, and its last 5 bytes
            // are ignored.
            int cnt = (int)historyStream.Length / ItemSize;
            for (int i = 0; i < cnt; i++)
            {
                HistoryItem item = new HistoryItem(this);
                item.ReadFromStream(historyStream);
                Add(item);
            }
        }

        public void ReadFromXml(XmlNode node)
        {
            // Without a History child nothing is added; only element children become records, and
            // they are appended to any existing ones.
            node = node.SelectSingleNode("History");
            if (node != null)
            {
                node = node.FirstChild;
                while (node != null)
                {
                    if (node.NodeType == XmlNodeType.Element)
                    {
                        HistoryItem item = new HistoryItem(this);
                        item.ReadFromXml(node);
                        Add(item);
                    }
                    node = node.NextSibling;
                }
            }
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("History");
            foreach (HistoryItem item in this)
            {
                item.SaveToXml(writer);
            }
            writer.WriteEndElement();
        }

        public InteliNanoArchive Archive { get { return parent; } }
    }
}
