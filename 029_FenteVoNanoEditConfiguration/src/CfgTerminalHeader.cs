/*
 * Holds the table of counts, lengths and offsets that locates each block of the binary
 * configuration: values, parameters, groups, dimensions, sub tables, features, show mask and fixed
 * curves. The list classes read it to seek to their block and to learn how many records to read.
 * Only CfgCreator is kept in XML, so after an XML load the other fields stay at zero.
 */
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgTerminalHeader
    {
        public void ReadFromStream(MemoryStream cfgStream)
        {
            // Reads 40 bytes in fixed order: eleven 16-bit fields, four byte counts, four 16-bit
            // offsets, the 16-bit creator, a byte count, a discarded byte and a final 16-bit
            // offset.
            BinaryReader reader = new BinaryReader(cfgStream);
            this.ValuesCount = reader.ReadUInt16();
            this.ValuesLength = reader.ReadUInt16();
            this.StatesLength = reader.ReadUInt16();
            this.ValuesSearchOffset = reader.ReadUInt16();
            this.ValuesOffset = reader.ReadUInt16();
            this.ParametersCount = reader.ReadUInt16();
            this.ParametersLength = reader.ReadUInt16();
            this.ParametersSearchOffset = reader.ReadUInt16();
            this.ParametersOffset = reader.ReadUInt16();
            this.GroupsCount = reader.ReadUInt16();
            this.GroupsOffset = reader.ReadUInt16();
            // From here on the counts are single bytes, so these blocks hold at most 255 records.
            this.DimensionCount = reader.ReadByte();
            this.SubTabsCount = reader.ReadByte();
            this.ConfigFeaturesCount = reader.ReadByte();
            this.ShowMaskCount = reader.ReadByte();
            this.DimensionOffset = reader.ReadUInt16();
            this.SubTabsOffset = reader.ReadUInt16();
            this.ConfigFeaturesOffset = reader.ReadUInt16();
            this.ShowMaskOffset = reader.ReadUInt16();
            this.CfgCreator = reader.ReadUInt16();
            this.FixCurvesCount = reader.ReadByte();            
            // Read and discarded so that FixCurvesOffset comes from the two bytes that follow.
            reader.ReadByte(); // Not used.
            this.FixCurvesOffset = reader.ReadUInt16();
        }

        public void ReadFromXml(XmlNode node)
        {
            // Only CfgCreator is restored. All counts and offsets keep their current values, which
            // are zero for a new instance.
            this.CfgCreator = XmlConvert.ToUInt16(node.Attributes["CfgCreator"].Value);
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("TerminalHeader");
            writer.WriteAttributeString("CfgCreator", XmlConvert.ToString(CfgCreator));
            writer.WriteEndElement();
        }

        public ushort ValuesCount
        {
            get;
            set;
        }

        public ushort ValuesLength
        {
            get;
            set;
        }

        public ushort StatesLength
        {
            get;
            set;
        }

        /// <summary>
        /// Absolute stream position of the table of 16-bit value numbers that CfgValues reads
        /// first.
        /// </summary>
        public ushort ValuesSearchOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Absolute stream position of the value records, read in the same order as the numbers.
        /// </summary>
        public ushort ValuesOffset
        {
            get;
            set;
        }

        public ushort ParametersCount
        {
            get;
            set;
        }

        public ushort ParametersLength
        {
            get;
            set;
        }

        /// <summary>
        /// Absolute stream position of the table of 16-bit parameter numbers that CfgParameters
        /// reads first.
        /// </summary>
        public ushort ParametersSearchOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Absolute stream position of the parameter records, read in the same order as the
        /// numbers.
        /// </summary>
        public ushort ParametersOffset
        {
            get;
            set;
        }

        public ushort GroupsCount
        {
            get;
            set;
        }

        public ushort GroupsOffset
        {
            get;
            set;
        }

        public byte DimensionCount
        {
            get;
            set;
        }

        public byte SubTabsCount
        {
            get;
            set;
        }

        public byte ConfigFeaturesCount
        {
            get;
            set;
        }

        public byte ShowMaskCount
        {
            get;
            set;
        }

        public ushort DimensionOffset
        {
            get;
            set;
        }

        public ushort SubTabsOffset
        {
            get;
            set;
        }

        public ushort ConfigFeaturesOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Absolute stream position of ShowMaskCount records of 8 bytes each.
        /// </summary>
        public ushort ShowMaskOffset
        {
            get;
            set;
        }

        /// <summary>
        /// The only field written to and read from XML.
        /// </summary>
        public ushort CfgCreator
        {
            get;
            set;
        }

        /// <summary>Number of fixed curves.</summary>
        public byte FixCurvesCount
        {
            get;
            set;
        }

        /// <summary>Offset from first byte of the flat configuration to the fixed curve definition area.</summary>
        public ushort FixCurvesOffset
        {
            get;
            set;
        }
    }
}
