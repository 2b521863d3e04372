/*
 * Holds the fixed header fields of a configuration: checksum, format, controller id, total length,
 * and application version and branch. Binary loading reads these at fixed positions and skips
 * reserved gaps between them. XML stores each field as an attribute of a Header element. The
 * version byte can also be read as a dotted string, and the branch byte as a BranchType.
 */
using System.Xml;
using System.IO;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgHeader
    {
        private const byte LastCfgVersion = 1;

        private byte applicationVersion;

        private byte applicationBranch;

        private ushort crc;

        private byte configFormat;

        private byte controllerId;

        private uint configurationLength;

        private ushort GetCrc()
        {
            return this.crc;
        }

        public void ReadFromStream(MemoryStream cfgStream)
        {
            BinaryReader reader = new BinaryReader(cfgStream);
            // Reads 16 bytes from the current position: CRC at 0–1, format at 4, controller id at
            // 6, length at 8–11, version at 14 and branch at 15. Bytes 2–3, 5, 7 and 12–13 are
            // skipped with Seek. Multi-byte fields are little-endian, as BinaryReader reads them.
            this.crc = reader.ReadUInt16();
            cfgStream.Seek(2L, SeekOrigin.Current);
            this.configFormat = reader.ReadByte();
            cfgStream.Seek(1L, SeekOrigin.Current);
            this.controllerId = reader.ReadByte();
            cfgStream.Seek(1L, SeekOrigin.Current);
            this.configurationLength = reader.ReadUInt32();
            cfgStream.Seek(2L, SeekOrigin.Current);
            this.applicationVersion = reader.ReadByte();
            this.applicationBranch = reader.ReadByte();
        }

        public void ReadFromXml(XmlNode node)
        {
            // Every attribute must be present. A missing one gives a null attribute, and the read
            // fails at that field, leaving the later fields unchanged.
            this.Crc = XmlConvert.ToUInt16(node.Attributes["CRC"].Value);
            this.ConfigFormat = XmlConvert.ToByte(node.Attributes["ConfigFormat"].Value);
            this.ControllerId = XmlConvert.ToByte(node.Attributes["ControllerId"].Value);
            this.ConfigurationLength = XmlConvert.ToUInt32(node.Attributes["ConfigurationLength"].Value);
            this.ApplicationVersion = XmlConvert.ToByte(node.Attributes["ApplicationVersion"].Value);
            this.ApplicationBranch = XmlConvert.ToByte(node.Attributes["ApplicationBranch"].Value);
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("Header");
            writer.WriteAttributeString("CRC", XmlConvert.ToString(this.Crc));
            writer.WriteAttributeString("ConfigFormat", XmlConvert.ToString(this.ConfigFormat));
            writer.WriteAttributeString("ControllerId", XmlConvert.ToString(this.ControllerId));
            writer.WriteAttributeString("ConfigurationLength", XmlConvert.ToString(this.ConfigurationLength));
            writer.WriteAttributeString("ApplicationVersion", XmlConvert.ToString(this.ApplicationVersion));
            writer.WriteAttributeString("ApplicationBranch", XmlConvert.ToString(this.ApplicationBranch));
            writer.WriteEndElement();
        }

        public byte ApplicationVersion
        {
            get
            {
                return this.applicationVersion;
            }
            set
            {
                this.applicationVersion = value;
            }
        }

        public string ApplicationVersionAsString
        {
            get
            {
                // The tens of the byte become the major part and the units the minor part, e.g. 23
                // gives "2.3" and 105 gives "10.5".
                return string.Format("{0}.{1}", this.ApplicationVersion / 10, this.ApplicationVersion % 10);
            }
        }

        public byte ApplicationBranch
        {
            get
            {
                return this.applicationBranch;
            }
            set
            {
                this.applicationBranch = value;
            }
        }

        public CfgHeader.BranchType ApplicationBranchType
        {
            get
            {
                // A plain cast, so a branch byte with no named member yields an unnamed BranchType
                // value instead of failing.
                return (CfgHeader.BranchType)this.ApplicationBranch;
            }
        }

        public ushort Crc
        {
            get
            {
                return this.GetCrc();
            }
            set
            {
                this.crc = value;
            }
        }

        public byte ConfigFormat
        {
            get
            {
                return this.configFormat;
            }
            set
            {
                this.configFormat = value;
            }
        }

        public byte ControllerId
        {
            get
            {
                return this.controllerId;
            }
            set
            {
                this.controllerId = value;
            }
        }

        public uint ConfigurationLength
        {
            get
            {
                return this.configurationLength;
            }
            set
            {
                this.configurationLength = value;
            }
        }

        public enum BranchType
        {
            /// <summary>
            /// The first four members take 0 to 3 implicitly; the rest have explicit codes.
            /// </summary>
            NotValid,
            Amf,
            Mrs,
            MrsLite,
            Mrs3Ph = 15,
            Null = 126,
            Test = 127,
            Sprinter = 128
        }
    }
}
