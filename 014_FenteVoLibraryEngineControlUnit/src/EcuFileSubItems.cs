using System.Collections.Generic;
using System.Xml;


namespace FenteVo.Library.EngineControlUnit
{
    /// <summary>
    /// ECU file subitem.
    /// </summary>
    public abstract class EcuFileSubItem
    {
  
        /// <summary>
        /// Loads ECU file subitem from XML node.
        /// </summary>
        public abstract void LoadFromXml(XmlNode node);
    }

    /// <summary>
    /// List of ECU file subitems. Inherits .Net List collection.
    /// </summary>
    public abstract class EcuFileSubItems<T> : List<T>
        where T : EcuFileSubItem
    {
        /// <summary>
        /// Name of tags this subitems are created from.
        /// </summary>
        protected abstract string ChildTagName { get; }
        /// <summary>
        /// New subitem.
        /// </summary>
        protected abstract EcuFileSubItem NewItem { get; }

        private EcuFile parent;
        /// <summary>
        /// Parent ECU FileList.
        /// </summary>
        public EcuFile EcuFile { get { return parent; } }

        /// <summary>
        /// Creates Ecu file subitems.
        /// </summary>
        /// <param name="parent">Parent ECU file.</param>
        public EcuFileSubItems(EcuFile parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Loads items from XML node.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            // Items are appended, not replaced, so loading twice into the same list duplicates
            // them.
            for (XmlNode itemNode = node.FirstChild; itemNode != null; itemNode = itemNode.NextSibling)
            {
                // Only direct child elements with exactly ChildTagName are taken; text, comments
                // and other tags are skipped, and nested descendants are never visited.
                if (itemNode.NodeType == XmlNodeType.Element && itemNode.Name == this.ChildTagName)
                {
                    // NewItem is read once per element so each element gets its own instance; the
                    // property must return a fresh object every time, or all entries would share
                    // one item.
                    EcuFileSubItem newItem = this.NewItem;
                    newItem.LoadFromXml(itemNode);
                    // The cast fails at run time if NewItem returns a subitem that is not a T.
                    this.Add((T)newItem);
                }
            }
        }
    }
}
