/*
 * Describes one configuration value: data index, dimension, domain flag, type, limits and a state
 * index. These come from a packed binary record or from XML. The state index points into the
 * archive's state list. The value's current data sits in the archive's value data at the position
 * this value has in its list.
 */
using System;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgValue : CfgCommunicationObject
    {
        /// <summary>State index. See CfgValue.State for details.</summary>
        /// <remarks>Value 255 means invalid state which means that more information must present for this value.</remarks>
        private byte stateIndex = InvalidStateIndex;

        public const byte InvalidStateIndex = 255;

        private CfgValues parent;
        
        public CfgValue(CfgValues Parent)
        {
            parent = Parent;
        }

        public CfgValue(CfgValues Parent, ushort Number)
            : this(Parent)
        {
            this.Number = Number;
        }
        
        public void ReadFromStream(MemoryStream cfgStream)
        {            
            BinaryReader reader = new BinaryReader(cfgStream);
            ushort masked = reader.ReadUInt16();
            // Uses the same packed word as CfgParameter: bits 0–8 hold the data index, bits 9–14
            // the dimension and bit 15 the domain flag. The whole record is 8 bytes, with the
            // state byte right after the word.
            DataIndex = (ushort)(masked & 511);
            dimensionIndex = (byte)(masked >> 9 & 63);
            Domain = ((masked >> 15) == 1);
            this.stateIndex = reader.ReadByte();
            this.Type = (DataType)reader.ReadByte();            
            this.LowLimitAsUshort = reader.ReadUInt16();
            this.HighLimitAsUshort = reader.ReadUInt16();
        }

        public override void ReadFromXml(XmlNode Node)
        {
            base.ReadFromXml(Node);            
            dimensionIndex = XmlConvert.ToByte(Node.Attributes["Dimension"].Value);

            // A missing State attribute gives a null attribute and throws here. Any failure leaves
            // the state index invalid.
            try
            {
                stateIndex = XmlConvert.ToByte(Node.Attributes["State"].Value);
            }
            catch (Exception)
            {
                // Not used in older cfgnd files, using previous solution.
                stateIndex = CfgValue.InvalidStateIndex;
            }
        }

        public override void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Value");
            base.SaveToXml(Writer);
            // The attribute is written only when the state index resolves to an existing state. An
            // index of 255 or one out of range gives no State attribute and reads back as invalid.
            if (State != null) // For old value map
            {
                Writer.WriteAttributeString("State", XmlConvert.ToString(State.Index));
            }
            Writer.WriteEndElement();
        }

        public CfgState State
        {
            get
            {                
                // Any index at or past the end of the archive's state list, including 255, yields
                // null.
                return stateIndex >= 0 && stateIndex < Cfg.Archive.States.Count ? Cfg.Archive.States[stateIndex] : null;
            }
        }

        public override InteliNanoCfg Cfg
        {
            get
            {
                return parent.Cfg;
            }
        }

        protected override CfgDataItem GetData()
        {
            // Values and their data items are paired by position in their lists.
            return this.Cfg.Archive.ValuesData[parent.IndexOf(this)];
        }
    }
}
