/*
 * Reads one group header from the binary configuration and mirrors it to and from XML as a Group
 * element with Code and Mask attributes plus its items. Subclasses choose the item collection
 * through NewItems, and through ValuesOnly they say which header kind they accept. ReadFromStream
 * leaves the stream just past the header, so a caller can read headers back to back.
 */
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Represents one element of groups in the configuration file header (i.e. one set of 4 bytes)
    /// </summary>
    public abstract class CfgGroup
    {
        private CfgGroups parent;
        private CfgGroupItems items;

        protected abstract CfgGroupItems NewItems();
        protected abstract bool ValuesOnly();

        public CfgGroup(CfgGroups Parent)
        {
            parent = Parent;
            // NewItems is a virtual call made from the base constructor, so an override runs
            // before the subclass constructor body; the overrides here only create a list bound to
            // this.
            items = NewItems();
        }

        public bool ReadFromStream(MemoryStream CfgStream)
        {
            BinaryReader Reader = new BinaryReader(CfgStream);
            // The header is six bytes: code, item count, mode mask, one unused byte and a two-byte
            // item list offset.
            Code = Reader.ReadByte();

            byte cnt = Reader.ReadByte();
            byte modeMask = Reader.ReadByte();

            // Only the low four bits are kept as the visibility mask; bits 4 to 6 are ignored.
            Mask = (byte)(modeMask & 15);
            bool isValueOnlyGroup = (modeMask >> 7) > 0; //MSB bit of modeMask tells if there are only values in the group (true) or parameters (false)

            Reader.ReadByte();  //skip one byte - unused
            ushort groupItemsOffset = Reader.ReadUInt16();
            // The item list lies at an absolute offset, so the header position is saved and
            // restored around the jump.
            long storedPos = CfgStream.Position;
            CfgStream.Position = groupItemsOffset;
            if (isValueOnlyGroup == ValuesOnly())
            {
                Items.ReadFromStream(CfgStream, cnt);
            }
            CfgStream.Position = storedPos;
            // Returns false for a header of the other kind; its items are then not read, and
            // CfgGroups drops the group.
            return isValueOnlyGroup==ValuesOnly();
        }

        public void ReadFromXml(XmlNode Node)
        {
            Code = XmlConvert.ToByte(Node.Attributes["Code"].Value);
            Mask = XmlConvert.ToByte(Node.Attributes["Mask"].Value);
            Items.ReadFromXml(Node);
        }

        public void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Group");
            Writer.WriteAttributeString("Code",XmlConvert.ToString(Code));
            Writer.WriteAttributeString("Mask",XmlConvert.ToString(Mask));
            Items.SaveToXml(Writer);
            Writer.WriteEndElement();
        }

        public byte Code { get; set; }
        public byte Mask { get; set; }

        public CfgGroupItems Items { get { return items; } }

        public InteliNanoCfg Cfg { get { return parent.Cfg; } }
        /// <summary>
        /// The name is the user text keyed by cogrp plus the code, for example cogrp5 for code 5.
        /// </summary>
        public string Name { get { return Cfg.UserTexts.GetText("cogrp" + Code.ToString()); } }

        public abstract bool Visible { get;}

    }
}
