/*
 * One entry of the J1939 frames table. It extends the basic frame header with a value count and a
 * value index, and extends Clear to reset both. It is serialized either as a fixed 10-byte binary
 * record or as an XML element with one attribute per field. The binary order is Pgn, source,
 * destination, flags, count, index, a reserved byte and Period. Read and save use the same order,
 * so changing one requires changing the other.
 */
using System;
using System.IO;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgJ1939Frame : CfgJ1939BasicFrame, ICfgSubTableItem
    {
        #region Private Fields

        private CfgJ1939Frames parent;

        #endregion Private Fields

        #region Public Constructors

        public CfgJ1939Frame(CfgJ1939Frames parent)
            : base()
        {
            this.parent = parent;
        }

        #endregion Public Constructors
        #region Public Methods

        public override void Clear()
        {
            base.Clear();
            // The base Cleared does not test these two fields, so a slot counts as free even if
            // they differ from 255.
            this.ValueIndex = 255;
            this.ValuesCount = 255;
        }

        public void ReadFromStream(MemoryStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            this.Pgn = reader.ReadUInt16();
            this.SourceAddress = reader.ReadByte();
            this.DestinationAddress = reader.ReadByte();
            // Flag layout: bits 0–2 hold the priority, bit 3 NotUsed, bit 4 TransmitFrame, bit 6
            // DataPage and bit 7 Request, while bit 5 is ignored. For example, 0xD3 gives priority
            // 3, NotUsed false, and TransmitFrame, DataPage and Request all true.
            byte flags = reader.ReadByte();
            this.Priority = (byte)(flags & 0x07);
            this.NotUsed = ((flags >> 3) & 0x01) > 0;
            this.TransmitFrame = ((flags >> 4) & 0x01) > 0;
            this.DataPage = ((flags >> 6) & 0x01) > 0;
            this.Request = ((flags >> 7) & 0x01) > 0;
            this.ValuesCount = reader.ReadByte();
            this.ValueIndex = reader.ReadByte();
            // The reserved byte is read and discarded so that Period is taken from the correct
            // position.
            reader.ReadByte();
            this.Period = reader.ReadUInt16();
        }

        public void SaveToStream(MemoryStream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(this.Pgn);
            writer.Write(this.SourceAddress);
            writer.Write(this.DestinationAddress);
            // Priority goes in unmasked, so it must stay within 0–7, or its higher bits land on
            // the NotUsed and TransmitFrame flags.
            byte flags = this.Priority;
            flags |= (byte)(this.NotUsed ? 0x08 : 0x00);
            flags |= (byte)(this.TransmitFrame ? 0x10 : 0x00);
            flags |= (byte)(this.DataPage ? 0x40 : 0x00);
            flags |= (byte)(this.Request ? 0x80 : 0x00);
            writer.Write(flags);
            writer.Write(this.ValuesCount);
            writer.Write(this.ValueIndex);
            // Filler byte that keeps the record the same length that ReadFromStream consumes.
            writer.Write((byte)255);
            writer.Write(this.Period);
        }

        public void ReadFromXml(XmlNode node)
        {
            // Pgn is parsed as hexadecimal to match the "0x" form that SaveToXml writes; every
            // other attribute is decimal or boolean, and each must be present.
            Pgn = Convert.ToUInt16(node.Attributes["Pgn"].Value, 16);
            SourceAddress = XmlConvert.ToByte(node.Attributes["SourceAddress"].Value);
            DestinationAddress = XmlConvert.ToByte(node.Attributes["DestinationAddress"].Value);
            Priority = XmlConvert.ToByte(node.Attributes["Priority"].Value);
            NotUsed = XmlConvert.ToBoolean(node.Attributes["NotUsed"].Value);
            TransmitFrame = XmlConvert.ToBoolean(node.Attributes["TransmitFrame"].Value);
            DataPage = XmlConvert.ToBoolean(node.Attributes["DataPage"].Value);
            Request = XmlConvert.ToBoolean(node.Attributes["Request"].Value);
            ValuesCount = XmlConvert.ToByte(node.Attributes["ValuesCount"].Value);
            ValueIndex = XmlConvert.ToByte(node.Attributes["ValueIndex"].Value);
            Period = XmlConvert.ToUInt16(node.Attributes["Period"].Value);
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("ControllerName");
            // Written as four uppercase hex digits, for example 65226 becomes "0xFECA".
            writer.WriteAttributeString("Pgn", string.Format("0x{0:X4}", this.Pgn));
            writer.WriteAttributeString("SourceAddress", XmlConvert.ToString(this.SourceAddress));
            writer.WriteAttributeString("DestinationAddress", XmlConvert.ToString(this.DestinationAddress));
            writer.WriteAttributeString("Priority", XmlConvert.ToString(this.Priority));
            writer.WriteAttributeString("NotUsed", XmlConvert.ToString(this.NotUsed));
            writer.WriteAttributeString("TransmitFrame", XmlConvert.ToString(this.TransmitFrame));
            writer.WriteAttributeString("DataPage", XmlConvert.ToString(this.DataPage));
            writer.WriteAttributeString("Request", XmlConvert.ToString(this.Request));
            writer.WriteAttributeString("ValuesCount", XmlConvert.ToString(this.ValuesCount));
            writer.WriteAttributeString("ValueIndex", XmlConvert.ToString(this.ValueIndex));
            writer.WriteAttributeString("Period", XmlConvert.ToString(this.Period));
            writer.WriteEndElement();
        }

        #endregion Public Methods
        #region Public Properties

        public byte ValuesCount { get; set; }
        public byte ValueIndex { get; set; }

        #endregion Public Properties

    }
}
