using FenteVo.NanoEdit.Configuration;
using System;
using System.IO;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    
    /// <summary>
    /// CSubTable header object
    /// </summary>
    public class CfgSubTableHeader
    {

        /// <summary>
        /// Sub table type.
        /// </summary>
        public enum TableType : int
        {
            /// <summary>
            /// Decoded from the upper nibble of the header's info byte.
            /// </summary>
            ReadOnly = 0,
            ReadWrite = 1,
            ReadGroupWrite = 2,
            ReadOnlyMain = 3
        } ;

        private CfgSubTables parent;
        
        /// <summary>
        /// Default contructor
        /// </summary>
        /// <param name="Parent"></param>
        public CfgSubTableHeader(CfgSubTables Parent)
        {
            parent = Parent;
        }

        /// <summary>
        /// Loads header from binary configuration stream
        /// </summary>
        /// <param name="CfgStream"></param>
        public void ReadHeaderFromStream(MemoryStream CfgStream)
        {
            // 10-byte header, little-endian: code 1, info 1, item size 2, max items 2, offset 4.
            BinaryReader reader = new BinaryReader(CfgStream);
            Code = (TableCode)reader.ReadByte();
            byte inf = reader.ReadByte();
            // Low nibble is the version (0 to 15) and high nibble is the type. For example, 0x21
            // gives version 1 and type ReadGroupWrite.
            Version = (byte)(inf & 0xF);
            Type = (TableType)(inf >> 4);
            ItemSize = (ushort)reader.ReadUInt16();
            MaxItems = (ushort)reader.ReadUInt16();
            Offset = reader.ReadUInt32();          
        }

        /// <summary>
        /// Reads header from XML node object. 
        /// </summary>
        /// <param name="Node">XML node.</param>
        public virtual void ReadFromXml(XmlNode Node)
        {
            try
            {
                // An unrecognised code name maps to Unknown so the file still loads. Table() then
                // finds no handler for it.
                Code = (TableCode)Enum.Parse(typeof(TableCode), Node.Attributes["Code"].Value);
            }
            catch
            {
                Code = TableCode.Unknown;                    
            }
            Version = XmlConvert.ToByte(Node.Attributes["Version"].Value);
            // Must be an enum name or number; anything else throws.
            Type = (TableType)Enum.Parse(typeof(TableType), Node.Attributes["Type"].Value);
            ItemSize = XmlConvert.ToUInt16(Node.Attributes["ItemSize"].Value);
            MaxItems = XmlConvert.ToUInt16(Node.Attributes["MaxItems"].Value);
            Offset = XmlConvert.ToUInt32(Node.Attributes["Offset"].Value);
        }

        /// <summary>
        /// Saves the header object to XML
        /// </summary>
        /// <param name="Writer">XML object.</param>
        public virtual void SaveToXml(XmlWriter Writer)
        {
            // Code and Type are written as enum names, matching the Enum.Parse calls in
            // ReadFromXml.
            Writer.WriteAttributeString("Code", Code.ToString());
            Writer.WriteAttributeString("Version", XmlConvert.ToString(Version));
            Writer.WriteAttributeString("Type", Type.ToString());
            Writer.WriteAttributeString("ItemSize", XmlConvert.ToString(ItemSize));
            Writer.WriteAttributeString("MaxItems", XmlConvert.ToString(MaxItems));
            Writer.WriteAttributeString("Offset", XmlConvert.ToString(Offset));
        }

        /// <summary>
        /// Subtable code
        /// </summary>
        public TableCode Code
        {
            get;
            set;
        }

        /// <summary>
        /// Subtable version
        /// </summary>
        public byte Version
        {
            get; 
            set;
        }

        /// <summary>
        /// Subtable write type.
        /// </summary>
        public TableType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Size of single item
        /// </summary>
        public UInt16 ItemSize
        {
            get;
            set;
        }

        /// <summary>
        /// Maximal number of items in the subtable
        /// </summary>
        public UInt16 MaxItems
        {
            get;
            set;
        }

        /// <summary>
        /// Subtable size in Bytes
        /// </summary>
        public Int32 Size
        {
            get
            {
                // Example: item size 194 and 10 items give 1940 bytes.
                return ItemSize * MaxItems;
            }
        }

        /// <summary>
        /// Offset to subtable in configuration file
        /// </summary>
        public UInt32 Offset
        {
            get;
            set;
        }

    }
}
