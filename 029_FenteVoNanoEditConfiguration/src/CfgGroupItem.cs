/*
 * Base for one entry of a configuration group, holding a position in the configuration's parameter
 * or value list plus a four-bit visibility mask. An entry is read from a two-byte binary word by
 * position, or from a GroupItem XML element by number; subclasses translate between number and
 * position through Number.
 */
using System;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public abstract class CfgGroupItem
    {
        CfgGroupItems parent;

        protected ushort index;

        public CfgGroupItem(CfgGroupItems Parent)
        {
            parent = Parent;
        }

        public void ReadFromStream(MemoryStream CfgStream)
        {
            BinaryReader Reader = new BinaryReader(CfgStream);
            ushort indexAndMode = Reader.ReadUInt16();
            // The low 11 bits are the list position, bits 11 to 14 the mask, and bit 15 is
            // dropped; 0x1805 gives position 5 and mask 3.
            index = (ushort)(indexAndMode & 2047);
            Mask = (byte)(indexAndMode >> 11 & 15);
        }

        public void ReadFromXml(XmlNode Node)
        {
            Mask = XmlConvert.ToByte(Node.Attributes["Mask"].Value);
            // The Number setter looks the number up in the configuration, so its parameter or
            // value list must already be loaded before group items are read from XML.
            Number = XmlConvert.ToUInt16(Node.Attributes["Number"].Value);
        }

        public virtual void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("GroupItem");
            Writer.WriteAttributeString("Mask", XmlConvert.ToString(Mask));
            Writer.WriteAttributeString("Number",XmlConvert.ToString(Number));
            Writer.WriteEndElement();
        }

        public byte Mask { get; set; }

        public abstract ushort Number { get; set; }
        public InteliNanoCfg Cfg { get { return parent.Cfg; } }

        public abstract bool Visible { get;}

    }

    public class CfgGroupItemParameter : CfgGroupItem
    {
        public CfgGroupItemParameter(CfgGroupItems Parent) : base(Parent) { }

        public override ushort Number
        {
            get
            {
                return Parameter.Number;
            }
            set
            {
                index = (ushort)Cfg.Parameters.IndexOf(Cfg.Parameters.Find(value));
            }
        }

        public CfgParameter Parameter { get { return Cfg.Parameters[index]; } }

        public override bool Visible
        {
            get 
            {
                // Mask 0 means always visible; otherwise mask n tests bit n-1 of the show mask, so
                // mask 3 is visible when bit 2 is set.
                if (Mask == 0)
                    return true;
                return (Cfg.ShowMask.Mask >> (Mask - 1) & 0x01) > 0;
            }
        }

    }
}
