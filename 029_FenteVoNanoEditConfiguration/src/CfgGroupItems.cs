/*
 * A typed list of group entries owned by one group, filled from the binary file or from XML and
 * written back as GroupItem elements. Subclasses pick the entry type through NewItem;
 * CfgGroupItemsParameters makes parameter entries.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public abstract class CfgGroupItems : List<CfgGroupItem>
    {
        CfgGroup parent;

        protected abstract CfgGroupItem NewItem();

        public CfgGroupItems(CfgGroup Parent)
        {
            parent = Parent;
        }

        public void ReadFromStream(MemoryStream CfgStream, byte Count)
        {
            // Entries are two-byte words packed one after another, so the caller must first
            // position the stream at the list; Count 0 adds nothing.
            for (int i = 0; i < Count; i++)
            {
                CfgGroupItem Item = NewItem();
                Item.ReadFromStream(CfgStream);
                Add(Item);
            }
        }

        public void ReadFromXml(XmlNode Node)
        {
            // Each child of the group element becomes one entry in document order, appended to
            // what the list already holds.
            Node = Node.FirstChild;
            while (Node != null)
            {
                CfgGroupItem item = NewItem();
                item.ReadFromXml(Node);
                Add(item);
                Node = Node.NextSibling;
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].SaveToXml(Writer);
            }
        }

        public InteliNanoCfg Cfg { get { return parent.Cfg; } }
    }

    public class CfgGroupItemsParameters : CfgGroupItems
    {
        protected override CfgGroupItem NewItem()
        {
            return new CfgGroupItemParameter(this);
        }

        /// <summary>
        /// Hides the base indexer with a typed one; the cast throws for an element of another entry
        /// type.
        /// </summary>
        public CfgGroupItemParameter this[int index] { get { return (CfgGroupItemParameter)base[index]; } }

        public CfgGroupItemsParameters(CfgGroup Parent) : base(Parent) { }
    }
}
