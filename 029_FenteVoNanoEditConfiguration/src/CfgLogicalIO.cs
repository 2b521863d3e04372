/*
 * Base for logical input and output definitions, holding a logical code, a set of allowed physical
 * positions, an analog flag and a dimension group. Items load from a 4-byte binary record or from
 * a "LogicalIO" XML element, and they are written back only as XML. Subclasses supply the names
 * and expose the code as their own enum.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.IO;
using System.Collections;

namespace FenteVo.NanoEdit.Configuration
{
	public abstract class CfgLogicalIO : ICfgSubTableItem
	{
		BitArray allowedPositions;

		byte logicalCode;
		bool isAnalog;
		byte dimensionGroup;

		public CfgLogicalIO()
		{
			// The array starts with 8 cleared bits, and reading from either source replaces it
			// with a 16-bit array.
			allowedPositions = new BitArray(8);
		}

		public void ReadFromStream(System.IO.MemoryStream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			// Two bytes become 16 position bits, with bit 0 being the low bit of the first byte.
			// The last byte holds the analog flag in bit 0 and the dimension group in bits 3-7,
			// and bits 1-2 are ignored.
			byte[] apos = reader.ReadBytes(2);
			allowedPositions = new BitArray(apos);
			logicalCode = reader.ReadByte();

			byte b = reader.ReadByte();
			isAnalog = (b & 0x01) > 0;
			dimensionGroup = (byte) ((b >> 3) & 0x1F);
		}

		public void SaveToStream(System.IO.MemoryStream stream)
		{
			// not implemented
			throw new InvalidOperationException();
		}

		public void ReadFromXml(XmlNode node)
		{
            logicalCode = XmlConvert.ToByte(node.Attributes["LogicalCode"].Value);
			// The hex string may carry a "0x" prefix. For example, "0x105" gives bytes 0x05 and
			// 0x01, which set positions 0, 2 and 8.
			ushort v = Convert.ToUInt16(node.Attributes["AllowedPositions"].Value, 16);
            
			byte[] barray = new byte[] {
				(byte)(v & 0xFF)
				,(byte)(v >> 8) };

			allowedPositions = new BitArray(barray);
			isAnalog = XmlConvert.ToBoolean(node.Attributes["IsAnalog"].Value);
			dimensionGroup = XmlConvert.ToByte(node.Attributes["DimensionGroup"].Value);
		}

		public void SaveToXml(XmlWriter writer)
		{
			writer.WriteStartElement("LogicalIO");
			writer.WriteAttributeString("LogicalCode", XmlConvert.ToString(logicalCode));
			byte[] tmpAp = new byte[2];
			AllowedPositions.CopyTo(tmpAp, 0);
			// An 8-bit array fills only tmpAp[0], so the high byte stays zero.
			ushort v = (ushort)((tmpAp[1] << 8) | tmpAp[0]);
			writer.WriteAttributeString("AllowedPositions", "0x" + Convert.ToString((int)v, 16));
			writer.WriteAttributeString("IsAnalog", XmlConvert.ToString(IsAnalog));
			writer.WriteAttributeString("DimensionGroup", XmlConvert.ToString(DimensionGroup));
			writer.WriteEndElement();
		}

        public override string ToString()
        {
            return this.Name;
        }


		public abstract string Name { get; }
		public abstract string Description { get; }
        public abstract string NameInController { get; }

		protected byte LogicalCode
		{
			get
			{
				return logicalCode;
			}
		}

		public BitArray AllowedPositions
		{
			get
			{
				return allowedPositions;
			}
		}

		public bool Hidden
		{
			get
			{
				// Hidden is true when no position bit is set, and that includes the default 8-bit
				// array.
				foreach (bool ba in AllowedPositions)
				{
					if (ba)
					{
						return false;
					}
				}
				return true;
			}
		}

		public bool IsAnalog
		{
			get
			{
				return isAnalog;
			}
		}

		public byte DimensionGroup
		{
			get
			{
				return dimensionGroup;
			}
		}
	}
}
