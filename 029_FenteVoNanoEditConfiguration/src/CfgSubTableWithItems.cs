using FenteVo.NanoEdit.Configuration;
using System;
using System.IO;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Sub table that contains items list.
    /// </summary>
    /// <typeparam name="T">Item list type.</typeparam>
    public abstract class CfgSubTableWithItems<T> : CfgSubTable
    {
        /// <summary>
        /// Created once and never cleared. Each read appends, so reading the same table twice
        /// duplicates its items.
        /// </summary>
        private CfgSubTableItems<T> items;

        /// <summary>
        /// Creates new sub table item of T type.
        /// </summary>
        /// <returns>Sub table item.</returns>
        protected abstract ICfgSubTableItem NewSubTableItem();

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="Parent">Parent list.</param>
        public CfgSubTableWithItems(CfgSubTables Parent)
            : base(Parent)
        {
            items = new CfgSubTableItems<T>();
        }

        /// <summary>
        /// Reads items from stream to items list.
        /// </summary>
        /// <param name="Stream">Memory stream with configuration binary data.</param>
        public override void ReadFromStream(MemoryStream Stream, int ItemsCount)
        {
            // ItemsCount comes from the caller and is not checked against the header's MaxItems.
            for (int Item = 0; Item < ItemsCount; Item++)
            {
                ICfgSubTableItem subTableItem = NewSubTableItem();
                subTableItem.ReadFromStream(Stream);
                // The cast throws InvalidCastException if NewSubTableItem returns something other
                // than T.
                Items.Add((T)subTableItem);
            }
        }

        /// <summary>
        /// Saves subtable items to the memory stream. 
        /// </summary>
        /// <param name="Stream">Memory stream for save.</param>
        public override void SaveToStream(MemoryStream Stream)
        {
            for (int Item = 0; Item < Items.Count; Item++)
            {
                ((ICfgSubTableItem)Items[Item]).SaveToStream(Stream);
            }
        }

        /// <summary>
        /// Reads sobtable items from XML object.
        /// </summary>
        /// <param name="Node">XML object.</param>
        public override void ReadFromXml(XmlNode itemNode)
        {

            // Iterate thru XML configuration data:
            for (XmlNode child = itemNode.FirstChild; child != null; child = child.NextSibling)
            {
                // Skips whitespace, text and comment nodes so only element children become items.
                if (child.NodeType == XmlNodeType.Element)
                {
                    // Read item:
                    ICfgSubTableItem subTableItem = NewSubTableItem();
                    subTableItem.ReadFromXml(child);
                    Items.Add((T)subTableItem);
                }
            }
        }

        /// <summary>
        /// Saves subtable to XML object.
        /// </summary>
        /// <param name="Writer">XML object.</param>
        public override void SaveToXml(XmlWriter Writer)
        {

            // Header attributes go onto the SubTable element before any child item is written,
            // because XmlWriter accepts attributes only before content.
            Writer.WriteStartElement("SubTable");
            // Save header:
            Header.SaveToXml(Writer);

            // Save content:
            for (int Item = 0; Item < Items.Count; Item++)
            {
                ((ICfgSubTableItem)Items[Item]).SaveToXml(Writer);
            }

            Writer.WriteEndElement();
        }

        /// <summary>
        /// List of subtable items
        /// </summary>
        public CfgSubTableItems<T> Items
        {
            get
            {
                return items;
            }
        }


    }
}
