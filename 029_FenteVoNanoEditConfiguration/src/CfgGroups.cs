/*
 * Holds all groups of one kind, read from the configuration's header table or from XML, and writes
 * them inside an element named by TagName. Subclasses choose the group type through NewGroup;
 * CfgGroupsParameters makes parameter groups under ParametersGroups.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Gets or sets the group header and holds the header values
    /// </summary>
    public abstract class CfgGroups : List<CfgGroup>
    {
        private InteliNanoCfg parent;

        protected abstract CfgGroup NewGroup();

        protected abstract string TagName();

        public CfgGroups(InteliNanoCfg Parent)
        {
            parent = Parent;
        }

        public void ReadFromStream(MemoryStream CfgStream, CfgTerminalHeader TerminalHeader)
        {
            CfgStream.Position = TerminalHeader.GroupsOffset;
            BinaryReader Reader = new BinaryReader(CfgStream);
            // Every header in the table is read, but a group of the other kind is dropped; with
            // four headers of which three are parameter groups, the parameter list ends with three
            // entries.
            for (int i = 0; i < TerminalHeader.GroupsCount; i++)
            {
                CfgGroup group= NewGroup();
                if (group.ReadFromStream(CfgStream))
                    Add(group);
            }
        }

        public void ReadFromXml(XmlNode Node)
        {
            Node = Node.FirstChild;
            // Each child node becomes a group in document order, appended to any groups already
            // present.
            while (Node != null)
            {
                CfgGroup item = NewGroup();
                item.ReadFromXml(Node);
                Add(item);
                Node = Node.NextSibling;
            }
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement(TagName());
            for (int i = 0; i < Count; i++)
            {
                this[i].SaveToXml(Writer);
            }
            Writer.WriteEndElement();
        }

        public InteliNanoCfg Cfg { get { return parent; } }
    }

    public class CfgGroupsParameters : CfgGroups
    {
        protected override CfgGroup NewGroup()
        {
            return new CfgGroupParameters(this);
        }

        protected override string TagName()
        {
            return "ParametersGroups";
        }

        /// <summary>
        /// A typed indexer hiding the base one; the cast holds for groups made by NewGroup.
        /// </summary>
        public CfgGroupParameters this[int index] { get { return (CfgGroupParameters)base[index]; } }

        public CfgGroupsParameters(InteliNanoCfg Parent) : base(Parent) { }
    }
}
