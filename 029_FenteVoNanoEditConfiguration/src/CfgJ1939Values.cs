/*
 * Converts a J1939 value mapping between an 8-byte packed binary record and a "J1939Value" XML
 * element. Both forms carry the same seven properties, so an item read one way can be written the
 * other. CfgJ1939Values supplies the table code and creates its items through NewSubTableItem. Its
 * Clear resets each existing item in place without changing how many there are.
 */
using System;

using System.Xml;
using System.IO;


namespace FenteVo.NanoEdit.Configuration
{
	public class CfgJ1939Value : ICfgSubTableItem
	{
		CfgJ1939Values parent;

		public enum ValueDataType : int
		{
			AnalogInput = 0,
			AnalogInputLong,
			BinaryInput,
			StringList,
			BinaryOutput,
			AnalogOutput,
		}

		public enum ValueKind : int
		{
			@int = 0,
			uns,
			str,
			@const,
		}

		public enum IndexKind : byte
		{
			Undefined = 0,
			Rpm,
			OilPress,
			CoolTemp,
			FuelLevel,
			Defined = 0,
			AnalogRequestedRpm,
			AnalogRequestedApp,
			BinaryOutputStart,
			BinaryOutputStop,
			BinaryOutputStopPulse,
			BinaryOutputPrestart,
			AnalogFreqSelect,
			Unconfigured = 255,
			CcxEti1 = 8,
			Constant = 9,
		}

		public CfgJ1939Value(CfgJ1939Values parent)
		{
			this.parent = parent;
		}

		/// <summary>
		/// Clear J1939 value configuration
		/// </summary>
		public void Clear()
		{
			// Each field is set to the largest value its packed width holds: 63 for the 6-bit bit
			// fields, 7 for the 3-bit type and 0x1F for the 5-bit kind. The full byte gets 255 and
			// the two ushorts get 65535.
			BitsFrom = 63;
			BitsLength = 63;
			ValueType = (ValueDataType)0x07;
			Kind = (ValueKind)0x1F;
			ValueIndex = IndexKind.Unconfigured;
			Offset = 65535;
			Range = 65535;
		}

        public byte BitsFrom { get; set; }
        public byte BitsLength { get; set; }
        public ValueDataType ValueType { get; set; }
        public ValueKind Kind { get; set; }
        public IndexKind ValueIndex { get; set; }
        public ushort Offset { get; set; }
        public ushort Range { get; set; }

		public void ReadFromStream(MemoryStream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			ushort d = reader.ReadUInt16();
			// The first little-endian ushort holds BitsFrom in bits 0-5, BitsLength in bits 6-11
			// and ValueType in bits 13-15, and bit 12 is ignored. Only the low 5 bits of the next
			// byte become Kind. Then come the index byte and two ushorts, 8 bytes in all.
			BitsFrom = (byte)(d & 0x3F);
			BitsLength = (byte)((d >> 6) & 0x3F);
			ValueType = (ValueDataType)((d >> 13) & 0x07);
			d = reader.ReadByte();
			Kind = (ValueKind)(d & 0x1F);
			ValueIndex = (IndexKind)reader.ReadByte();
			Offset = reader.ReadUInt16();
			Range = reader.ReadUInt16();
		}

		public void SaveToStream(MemoryStream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			// Each value is masked to its field width, so wider values lose their high bits. For
			// example, BitsFrom 8, BitsLength 16 and ValueType AnalogOutput (5) give 8 | 1024 |
			// 40960 = 0xA408.
			ushort d = (ushort)(BitsFrom & 0x3F);
			d |= (ushort)((BitsLength & 0x3F) << 6);
			d |= (ushort)(((byte)ValueType & 0x7) << 13);
			writer.Write(d);
			byte br = (byte)((byte)Kind & 0x1F);
			writer.Write(br);
			writer.Write((byte)ValueIndex);
			writer.Write(Offset);
			writer.Write(Range);
		}

		public void ReadFromXml(XmlNode node)
		{
			// Every attribute is required, because a missing one makes the indexer return null and
			// the .Value access then throws. Enum.Parse accepts the member names that SaveToXml
			// writes as well as numeric strings.
			BitsFrom = XmlConvert.ToByte(node.Attributes["BitsFrom"].Value);
			BitsLength = XmlConvert.ToByte(node.Attributes["BitsLength"].Value);
			ValueType = (ValueDataType)Enum.Parse(typeof(ValueDataType), node.Attributes["ValueType"].Value);
			Kind = (ValueKind)Enum.Parse(typeof(ValueKind), node.Attributes["Kind"].Value);
			ValueIndex = (IndexKind)Enum.Parse(typeof(IndexKind), node.Attributes["ValueIndex"].Value);
			Offset = XmlConvert.ToUInt16(node.Attributes["Offset"].Value);
			Range = XmlConvert.ToUInt16(node.Attributes["Range"].Value); 
		}

		public void SaveToXml(XmlWriter writer)
		{
			writer.WriteStartElement("J1939Value");
				writer.WriteAttributeString("BitsFrom", XmlConvert.ToString(BitsFrom));
				writer.WriteAttributeString("BitsLength", XmlConvert.ToString(BitsLength));
				writer.WriteAttributeString("ValueType", ValueType.ToString());
				writer.WriteAttributeString("Kind", Kind.ToString());
				writer.WriteAttributeString("ValueIndex", ValueIndex.ToString());
				writer.WriteAttributeString("Offset",  XmlConvert.ToString(Offset));
				writer.WriteAttributeString("Range",  XmlConvert.ToString(Range));
			writer.WriteEndElement();
		}
	}

	public class CfgJ1939Values : CfgSubTableWithItems<CfgJ1939Value>
	{
		public CfgJ1939Values(CfgSubTables parent)
			: base(parent)
		{
		}

		protected override ICfgSubTableItem NewSubTableItem()
		{
			return new CfgJ1939Value(this);
		}

		protected override TableCode GetTabCode()
		{
			return TableCode.J1939Values;
		}

		public void Clear()
		{
			foreach (CfgJ1939Value i in this.Items)
			{
				i.Clear();
			}
		}
	}
}
