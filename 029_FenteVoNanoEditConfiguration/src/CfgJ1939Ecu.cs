/*
 * Holds the engine control unit entry of the configuration: an engine code, a name and a packed
 * version word. It is read and written either as a fixed binary record or as a J1939Ecu XML
 * element. The binary record stores the version as one two-byte word, while XML stores it as
 * separate major and minor parts that the properties pack into EsfVersion. EcuFile looks up the
 * engine code in an ECU list file on demand and caches the result until the code changes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using FenteVo.Library.EngineControlUnit;

namespace FenteVo.NanoEdit.Configuration
{
    public class CfgJ1939Ecu : CfgSubTable
    {
        #region Private Fields

        /// <summary>
        /// Fixed byte width of the name in the binary record: longer names are cut and shorter ones
        /// are padded with zero bytes.
        /// </summary>
        private const byte NameLength = 21;

        #endregion Private Fields
        #region Public Fields

        public const byte UnconfiguredEcu = 0;
        public const UInt16 InvalidEcuVersion = 0xFFFF;

        #endregion Public Fields

        #region Private Fields

        private EcuFile ecuFile;

        #endregion Private Fields

        #region Protected Methods

        protected override TableCode GetTabCode()
        {
            return TableCode.J1939Ecu;
        }

        #endregion Protected Methods

        #region Public Constructors

        public CfgJ1939Ecu(CfgSubTables Parent) : base(Parent)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        public override void ReadFromStream(MemoryStream stream, int itemsCount)
        {
            BinaryReader reader = new BinaryReader(stream);
            this.EngineCode = reader.ReadByte();
            char[] name = System.Text.Encoding.ASCII.GetChars(reader.ReadBytes(NameLength));
            this.Name = new string(name);
            // The name field is zero-padded, so everything from the first NUL onward is dropped; a
            // full 21-character name has no NUL and is kept whole.
            Int32 pos = this.Name.IndexOf('\0');
            if (pos >= 0)
                this.Name = this.Name.Remove(pos);
            this.EsfVersion = reader.ReadUInt16();
        }

        public override void SaveToStream(MemoryStream stream)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(this.EngineCode);
            // A new array starts as all zeros, which supplies the padding after a short name.
            byte[] name = new byte[NameLength];
            byte[] temp = System.Text.Encoding.ASCII.GetBytes(this.Name);
            if (temp.Length > NameLength)
                Array.Copy(temp, name, NameLength);
            else
                Array.Copy(temp, name, temp.Length);
            writer.Write(name);
            writer.Write(this.EsfVersion);
        }

        public override void ReadFromXml(XmlNode node)
        {
            // Without a J1939Ecu child the current values stay unchanged; with one, each of the
            // four attributes must be present, because a missing attribute has no Value to read.
            XmlNode child = node.SelectSingleNode("J1939Ecu");
            if (child != null)
            {
                this.EngineCode = XmlConvert.ToByte(child.Attributes["EngineCode"].Value);
                this.Name = child.Attributes["Name"].Value;
                // Each version setter keeps the other's bits, so the order does not matter: major
                // 3 then minor 5 gives ((3-1)<<4)|5 = 0x25.
                this.EsfMajorVersion = XmlConvert.ToUInt16(child.Attributes["MajorVersion"].Value);
                this.EsfMinorVersion = XmlConvert.ToByte(child.Attributes["MinorVersion"].Value);
            }
        }

        public override void SaveToXml(System.Xml.XmlWriter writer)
        {
            // The shared Header is written inside an enclosing SubTable element; the two
            // WriteEndElement calls close J1939Ecu first, then SubTable.
            writer.WriteStartElement("SubTable");
            Header.SaveToXml(writer);
            writer.WriteStartElement("J1939Ecu");
            writer.WriteAttributeString("EngineCode", XmlConvert.ToString(this.EngineCode));
            writer.WriteAttributeString("Name", this.Name);
            writer.WriteAttributeString("MajorVersion", XmlConvert.ToString(this.EsfMajorVersion));
            writer.WriteAttributeString("MinorVersion", XmlConvert.ToString(this.EsfMinorVersion));
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Setting both sentinels makes Configured false; Name is left as it was.
        /// </summary>
        public void Unconfigure()
        {
            this.EngineCode = UnconfiguredEcu;
            this.EsfVersion = InvalidEcuVersion;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Either sentinel alone is enough to count the unit as unconfigured.
        /// </summary>
        public Boolean Configured { get { return EngineCode != UnconfiguredEcu && EsfVersion != InvalidEcuVersion; } }
        public byte EngineCode { get; set; }
        public String Name { get; set; }
        public UInt16 EsfVersion { get; private set; }
        public UInt16 EsfMajorVersion
        {
            get
            {
                // The major version is stored minus one above the low nibble: 0x25 >> 4 = 2, plus
                // 1 gives 3.
                return (UInt16)((this.EsfVersion >> 4) + 0x01);
            }
            set
            {
                this.EsfVersion &= 0x0F;
                // Only the low nibble, which holds the minor version, survives the mask before the
                // shifted major is added.
                this.EsfVersion |= (UInt16)((value - 0x01) << 4);
            }
        }

        public byte EsfMinorVersion
        {
            get
            {
                return (byte)(this.EsfVersion & 0x0F);
            }
            set
            {
                this.EsfVersion &= 0xFFF0;
                // Only the low four bits of the minor are kept, so 17 is stored as 1.
                this.EsfVersion |= (byte)(value & 0x0F);
            }
        }
        public EcuFile EcuFile
        {
            get
            {
                // The list file is reloaded only when nothing is cached or the cached file's Code
                // differs from EngineCode; otherwise the cached file is returned without touching
                // the disk.
                if ((this.ecuFile == null) || (this.ecuFile.Code != this.EngineCode))
                {
                    String fileName = Cfg.EcuListName;
                    // A missing list file, or a code with no item in it, clears the cache and
                    // returns null, so the next access tries the lookup again.
                    if (!System.IO.File.Exists(fileName))
                    {
                        this.ecuFile = null;
                        return this.ecuFile;
                    }
                    EcuList list = new EcuList(fileName);
                    EcuListItem item = list.Item((Int32)this.EngineCode);
                    if (item == null)
                    {
                        this.ecuFile = null;
                        return this.ecuFile;
                    }
                    this.ecuFile = item.EcuFile;
                }
                return this.ecuFile;
            }
        }
        #endregion Public Properties

    }
}
