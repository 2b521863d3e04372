/*
 * Describes a unit of measure: a group number, a count of decimal places and a unit text of up to
 * four characters. The binary form stores group and decimal places in one byte each, followed by
 * four ASCII bytes in which '_' stands for the degree sign. The private ProcessDimension overloads
 * translate between that form and the displayed text. XML keeps the three properties as
 * attributes, with the text as displayed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CustomDimension
    {
        /// <summary>
        /// Back converting from array of char to string of dimension for case where dimension has default value - "_" time to time ignored.
        /// <para><b>Note: Dimension in core is coded with '_' character for '°'.</b></para>
        /// </summary>
        /// <param name="dimension">Char array to convert to string.</param>
        private string ProcessDimension(char[] dimension)
        {
            // Cuts at the first zero byte and turns each '_' into '°', e.g. the bytes '_', 'C', 0,
            // 0 give "°C".
            string result = new string(dimension);
            int terminator = result.IndexOf('\0');
            if (terminator >= 0)
                result = result.Remove(terminator);
            result = result.Replace('_', '°');
            return result;
        }

        private byte[] ProcessDimension(string dimension)
        {
            // Length is checked before the degree sign is replaced, and '°' counts as one
            // character.
            if (dimension.Length > CustomDimension.DimensionLength)
            {
                throw new ArgumentOutOfRangeException(dimension, String.Format("Allowed length is up to {0} characters.", CustomDimension.DimensionLength));
            }
            dimension = dimension.Replace('°', '_');
            // ASCII encoding turns any other non-ASCII character into '?'. Array.Resize pads with
            // zero bytes to exactly four, e.g. "V" becomes 'V', 0, 0, 0.
            byte[] result = Encoding.ASCII.GetBytes(dimension);
            Array.Resize(ref result, CustomDimension.DimensionLength);
            return result;
        }

        protected void SaveToStream(MemoryStream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            // Only the low 5 bits of Group (0–31) and the low 3 bits of DecimalPlaces (0–7) are
            // written, the same masks used when reading.
            byte data = (byte)(this.Group & 31);
            writer.Write(data);
            data = (byte)(DecimalPlaces & 7);
            writer.Write(data);
            writer.Write(ProcessDimension(Dimension));
        }

        public override string ToString()
        {
            return this.Dimension;
        }

        /// <summary>Dimension data length without Unit name information.</summary>
	    /// <remarks>DimensionLength + Unit name information = TotalLength</remarks>
	    public const byte DimensionLength = 4;

        public void ReadFromStream(MemoryStream cfgStream)
        {
            BinaryReader reader = new BinaryReader(cfgStream);
            byte data = reader.ReadByte();
            // Keeps bits 0–4 of the first byte and bits 0–2 of the second, e.g. a first byte of
            // 0x25 gives group 5.
            Group = (byte)(data & 31);
            data = reader.ReadByte();
            DecimalPlaces = (byte)(data & 7);
            char[] dimension = Encoding.ASCII.GetChars(reader.ReadBytes(DimensionLength));
            Dimension = ProcessDimension(dimension);
        }

        /// <summary>Loads dimension properties from XML node.</summary>
        /// <param name="node">XML node to load properties from.</param>
        public void ReadFromXml(XmlNode node)
        {
            // XML values are taken as written, without the bit masks the binary form applies.
            Group = XmlConvert.ToByte(node.Attributes["Group"].Value);
            DecimalPlaces = XmlConvert.ToByte(node.Attributes["DecimalPlaces"].Value);
            Dimension = node.Attributes["Dimension"].Value;
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Dimension");
            writer.WriteAttributeString("Group", XmlConvert.ToString(Group));
            writer.WriteAttributeString("DecimalPlaces", XmlConvert.ToString(DecimalPlaces));            
            writer.WriteAttributeString("Dimension", Dimension);
            writer.WriteEndElement();
        }

        public byte Group
        {
            get;
            protected set;
        }

        public byte DecimalPlaces
        {
            get;
            protected set;
        }

        public string Dimension
        {
            get;
            protected set;
        }
    }
}
