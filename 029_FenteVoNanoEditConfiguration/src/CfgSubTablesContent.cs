/*
 * Maps several binary configuration sub-tables to objects and to XML: controller names, history
 * icons, the icon data block, inputs and the intro text. Each table's NewSubTableItem creates its
 * item type, and each item fills itself from a MemoryStream or an XmlNode. Controller names,
 * history icons and icon definitions throw on binary save, so XML is their only way out; inputs
 * and the intro text also write binary. Items reach the rest of the configuration through
 * parent.Cfg. Inputs use it to resolve curves, logical inputs, user texts and controller names,
 * and the icon tables use it to look up supported icons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using FenteVo.ExternalUserTexts;

namespace FenteVo.NanoEdit.Configuration
{
    #region CfgContollerNames
    /// <summary>
    /// Input and output name tables share all item handling and differ only in the table code they
    /// report.
    /// </summary>
    public class CfgContollerNamesInputs : CfgControllerNames
    {
        public CfgContollerNamesInputs(CfgSubTables parent) : base(parent) { }

        protected override TableCode GetTabCode() { return TableCode.ControllerNamesInputs; }
    }

    public class CfgContollerNamesOutputs : CfgControllerNames
    {
        public CfgContollerNamesOutputs(CfgSubTables parent) : base(parent) { }

        protected override TableCode GetTabCode() { return TableCode.ControllerNamesOutpus; }
    }

    /// <summary>
    /// One fixed-width controller label, read from binary or XML and written only to XML.
    /// </summary>
    public class CfgControllerName : ICfgSubTableItem
    {
        /// <summary>
        /// Binary width of a name in characters; shorter names are padded with NUL characters.
        /// </summary>
        private const int MaxLength = 4;

        private CfgControllerNames parent;

        public CfgControllerName(CfgControllerNames parent)
        {
            this.parent = parent;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Reads 4 characters with the reader's default encoding, then cuts the string at the first
        /// NUL, so "AB\0\0" becomes "AB" and "ABCD" stays whole.
        /// </summary>
        public void ReadFromStream(MemoryStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            Name = new string(reader.ReadChars(MaxLength));

            int endIndex = Name.IndexOf('\0');
            if (endIndex >= 0)
                Name = Name.Remove(endIndex);
        }

        /// <summary>
        /// Binary saving is not supported for controller names; any call throws.
        /// </summary>
        public void SaveToStream(MemoryStream stream)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Expects a Name attribute; if it is missing, the indexer returns null and reading .Value
        /// throws.
        /// </summary>
        public void ReadFromXml(XmlNode node)
        {
            Name = node.Attributes["Name"].Value;
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("ControllerName");
            writer.WriteAttributeString("Name", Name);
            writer.WriteEndElement();
        }
    }


    /// <summary>
    /// Shared base for both name tables; it creates the items, and the subclasses supply the table
    /// code.
    /// </summary>
    public abstract class CfgControllerNames : CfgSubTableWithItems<CfgControllerName>
    {
        public CfgControllerNames(CfgSubTables parent) : base(parent) { }

        protected override ICfgSubTableItem NewSubTableItem()
        {
            return new CfgControllerName(this);
        }
    }

    #endregion

    #region CfgHistoryIcons
    /// <summary>
    /// Maps a history reason code to an icon code; both are unsigned 16-bit values.
    /// </summary>
    public class CfgHistoryIcon : ICfgSubTableItem
    {
        private CfgHistoryIcons parent;
        private UInt16 historyReason;
        private UInt16 iconCode;

        public CfgHistoryIcon(CfgHistoryIcons parent)
        {
            this.parent = parent;
        }

        public UInt16 HistoryReason { get { return historyReason; } }
        public UInt16 IconCode { get { return iconCode; } }

        /// <summary>
        /// Resolved on every access through the supported icons table, so it follows later changes
        /// to that table and can be null if the code is unknown.
        /// </summary>
        public CfgSupportedIcon Icon { get { return Cfg.SubTables.SupportedIcons.FindIcon(IconCode); } }

        public InteliNanoCfg Cfg { get { return parent.Cfg; } }

        /// <summary>
        /// Reads two little-endian UInt16 values in order: reason first, then icon code, 4 bytes
        /// per item.
        /// </summary>
        public void ReadFromStream(MemoryStream stream)
        {
            BinaryReader halfWordReader = new BinaryReader(stream);

            historyReason = halfWordReader.ReadUInt16();
            iconCode = halfWordReader.ReadUInt16();
        }

        public void SaveToStream(MemoryStream stream)
        {
            throw new InvalidOperationException();
        }

        public void ReadFromXml(XmlNode node)
        {
            historyReason = XmlConvert.ToUInt16(node.Attributes["Reason"].Value);
            iconCode = XmlConvert.ToUInt16(node.Attributes["Code"].Value);
        }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("HistoryIcon");
            writer.WriteAttributeString("Reason", XmlConvert.ToString(HistoryReason));
            writer.WriteAttributeString("Code", XmlConvert.ToString(IconCode));
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Lookup table from history reasons to icons.
    /// </summary>
    public class CfgHistoryIcons : CfgSubTableWithItems<CfgHistoryIcon>
    {
        public CfgHistoryIcons(CfgSubTables parent) : base(parent) { }
        protected override TableCode GetTabCode() { return TableCode.HistoryIcons; }

        protected override FenteVo.NanoEdit.Configuration.ICfgSubTableItem NewSubTableItem()
        {
            return new CfgHistoryIcon(this);
        }

        /// <summary>
        /// Linear search in item order: the first item with a matching reason wins, and null is
        /// returned when none matches or the match's icon code is unknown.
        /// </summary>
        public CfgSupportedIcon FindIcon(ushort historyReason)
        {
            foreach (CfgHistoryIcon item in Items)
            {
                if (item.HistoryReason == historyReason)
                    return item.Icon;
            }

            return null;
        }
    }

    #endregion

    #region CfgIconsDefinition
    /// <summary>
    /// Holds every icon's raw bytes as one concatenated block; only the lengths in the supported
    /// icons table show where one icon ends and the next begins.
    /// </summary>
    public class CfgIconsDefinition : CfgSubTable
    {
        private byte[] icons;

        protected override TableCode GetTabCode() { return TableCode.IconsDefinition; }

        public CfgIconsDefinition(CfgSubTables parent) : base(parent) { }

        /// <summary>
        /// Here itemsCount is a byte count: the whole block is read as-is.
        /// </summary>
        public override void ReadFromStream(MemoryStream stream, int itemsCount)
        {
            BinaryReader reader = new BinaryReader(stream);

            icons = reader.ReadBytes(itemsCount);
        }

        public override void SaveToStream(MemoryStream stream)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Rebuilds the block by decoding each IconDefinition element's hex RawData in document
        /// order and appending it; text, comment and other elements are skipped.
        /// </summary>
        public override void ReadFromXml(XmlNode node)
        {
            node = node.FirstChild;

            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);

            for (; node != null; node = node.NextSibling)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "IconDefinition")
                {
                    byte[] rawIcon = DataParser.StringToRawData(node.Attributes["RawData"].Value);
                    writer.Write(rawIcon);
                }
            }

            // ToArray still works after closing, because a closed MemoryStream keeps its buffer
            // readable through ToArray.
            writer.Close();

            icons = stream.ToArray();
        }

        /// <summary>
        /// Splits the block back into one IconDefinition per supported icon, in that table's order,
        /// each taking item.Length bytes. If the block runs short, ReadBytes returns fewer or zero
        /// bytes and does not throw.
        /// </summary>
        public override void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("SubTable");
            Header.SaveToXml(writer);

            BinaryReader reader = new BinaryReader(new MemoryStream(Icons));

            foreach (CfgSupportedIcon item in Cfg.SubTables.SupportedIcons.Items)
            {
                writer.WriteStartElement("IconDefinition");

                byte[] iconRawData = reader.ReadBytes((int)item.Length);
                writer.WriteAttributeString("RawData", DataParser.RawDataToString(iconRawData));

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        public byte[] Icons { get { return icons; } }
    }
    #endregion

    #region CfgInput
    /// <summary>
    /// Binary input entry: 2 bytes, the logical index and then a packed definition byte.
    /// </summary>
    public class CfgInput : CfgIO, ICfgSubTableItem
    {
        public enum InputKind
        {
            Binary,
            Analog
        }

        [Flags]
        public enum SupportedKind
        {
            Binary = 0x01,
            Analog = 0x02
        }

        /// <summary>
        /// Curve index 0 means no curve. User curves are 1-based from 1, and values above the user
        /// table's MaxItems point to fixed curves.
        /// </summary>
        public const byte NotUsedCurveIndex = 0;

        private CfgInputs parent;

        public CfgInput(CfgInputs Parent)
        {
            parent = Parent;
        }

        public override CfgLogicalIO GetLogicalIo()
        {
            return LogicalInput;
        }

        /// <summary>
        /// Bit layout of the definition byte: bits 0–4 are the curve index, bit 6 the kind (0
        /// Binary, 1 Analog) and bit 7 negation; bit 5 is ignored here. For example, 0xC3 gives
        /// curve 3, Analog, negated.
        /// </summary>
        public virtual void ReadFromStream(MemoryStream Stream)
        {
            BinaryReader reader = new BinaryReader(Stream);

            LogIndex = reader.ReadByte();

            byte inputDefinition = reader.ReadByte();
            CurveIndex = (byte)(inputDefinition & 31);
            Kind = (InputKind)((inputDefinition >> 6)&1);
            Negation = (inputDefinition >> 7) > 0;
        }

        /// <summary>
        /// Packs the same layout as ReadFromStream, with bit 5 written as zero; Analog, negated,
        /// curve 3 gives 0xC3.
        /// </summary>
        public virtual void SaveToStream(MemoryStream Stream)
        {
            BinaryWriter writer = new BinaryWriter(Stream);

            writer.Write(LogIndex);

            byte inputDefinition = (byte)(((Negation ? 1 : 0) << 7) | ((byte)Kind << 6) | CurveIndex);
            writer.Write(inputDefinition);
        }

        /// <summary>
        /// The base reads LogIndex and Negation; Kind must be an exact InputKind name, otherwise
        /// Enum.Parse throws.
        /// </summary>
        public override void ReadFromXml(XmlNode Node)
        {
            base.ReadFromXml(Node);

            Kind = (InputKind)Enum.Parse(typeof(InputKind), Node.Attributes["Kind"].Value);
            CurveIndex = XmlConvert.ToByte(Node.Attributes["CurveIndex"].Value);
        }

        public override void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Input");
            base.SaveToXml(Writer);
            Writer.WriteAttributeString("Kind", Kind.ToString());
            Writer.WriteAttributeString("CurveIndex", XmlConvert.ToString(CurveIndex));
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Points the input back at logical index 0 and clears the curve; Kind and Negation keep
        /// their values.
        /// </summary>
        public void Unconfigure() { 
            LogIndex = 0;
            CurveIndex = 0; }

        public byte CurveIndex { get; set; }

        public InputKind Kind { get; set; }

        /// <summary>
        /// Translates the 1-based curve index into the user curve list: CurveIndex 3 returns
        /// Curves.Items[2]. It returns null for 0 or for an index past the list end, which includes
        /// fixed-curve indices.
        /// </summary>
        public CfgUserCurve UserCurve
        {
            get 
            {
                if (CurveIndex == NotUsedCurveIndex)
                    return null;

                if (CurveIndex - 1 >= parent.Cfg.SubTables.Curves.Items.Count)
                    return null;

                return parent.Cfg.SubTables.Curves.Items[CurveIndex - 1];
            }

            set { CurveIndex = (byte)(value.Index + 1); }
        }

        /// <summary>
        /// Fixed curves are numbered after the user curve slots. With MaxItems 10, CurveIndex 12
        /// gives CurveCode 2, and the curve must also belong to this input's logical input. The
        /// setter applies the reverse offset.
        /// </summary>
        public CfgFixedCurve FixedCurve
        {
            get
            {
                if (CurveIndex == NotUsedCurveIndex)
                    return null;

                int fixedIndex = CurveIndex - Cfg.SubTables.Curves.Header.MaxItems;

                foreach (CfgFixedCurve item in Cfg.FixedCurves)
                {
                    if (item.CurveCode == fixedIndex && item.LogicalInput == this.LogicalInput)
                        return item;
                }

                return null;
            }

            set { CurveIndex = (byte)(value.CurveCode + Cfg.SubTables.Curves.Header.MaxItems); }
        }

        public InteliNanoCfg Cfg { get { return parent.Cfg; } }

        /// <summary>
        /// Position in the parent list, found by search, so it changes if items are reordered.
        /// </summary>
        public override int Index { get { return parent.Items.IndexOf(this); } }

        public CfgLogicalInput LogicalInput
        {
            get { return Cfg.SubTables.LogicalInputs.Items[LogIndex]; }
            set { LogIndex = (byte)value.Index; }
        }

        /// <summary>
        /// A user text with key "in" plus the index (for example "in0") overrides the controller's
        /// built-in name.
        /// </summary>
        public override string Name { get
        {
            bool found;
            string name = Cfg.UserTexts.GetText("in" + this.Index.ToString(), out found);

            return found ? name : ControllerName;
        }
        }

        /// <summary>
        /// Any exception, such as an index beyond the controller name table, gives an empty string
        /// instead.
        /// </summary>
        public override string ControllerName
        {
            get
            {
                try { return Cfg.SubTables.ControllerNamesInputs.Items[Index].Name; }
                catch { return String.Empty; }
            }
        }

        /// <summary>
        /// An analog input with no curve counts as unused, as does one whose logical input has the
        /// NotUsed code.
        /// </summary>
        public override bool NotUsed
        {
            get
            {
                return (Kind == InputKind.Analog && CurveIndex == NotUsedCurveIndex) ||
                    LogicalInput.LogicalCode == CfgLogicalInput.LogicalIoCode.NotUsed;
            }
        }

        public CfgOutput SharedOutput { get { return Cfg.ConfigFeatures.SharedOutput(this); } }
    }

    /// <summary>
    /// Input variant for the InputsExt table that also stores a lock flag; a locked input reports
    /// Enabled as false.
    /// </summary>
    public class CfgInputExt : CfgInput
    {
        public CfgInputExt(CfgInputs Parent) : base(Parent) { }

        public bool ConfigurationLocked { get; set; }
        public override bool Enabled { get { return !ConfigurationLocked; } }

        /// <summary>
        /// Same layout as the base input, except that bit 5 holds ConfigurationLocked; 0xE3 gives
        /// curve 3, locked, Analog, negated.
        /// </summary>
        public override void ReadFromStream(MemoryStream Stream)
        {
            BinaryReader reader = new BinaryReader(Stream);

            LogIndex = reader.ReadByte();

            byte inputDefinition = reader.ReadByte();
            CurveIndex = (byte)(inputDefinition & 31);
            ConfigurationLocked = ((inputDefinition >> 5) & 1) > 0;
            Kind = (InputKind)((inputDefinition >> 6) & 1);
            Negation = (inputDefinition >> 7) > 0;
        }

        public override void SaveToStream(MemoryStream Stream)
        {
            BinaryWriter writer = new BinaryWriter(Stream);

            writer.Write(LogIndex);

            // The lock flag is written into bit 5; Kind, negation and curve bits match the base
            // layout.
            byte inputDefinition = (byte)(((Negation ? 1 : 0) << 7) | ((byte)Kind << 6) | ((ConfigurationLocked ? 1 : 0) <<5) | CurveIndex);
            writer.Write(inputDefinition);
        }

        /// <summary>
        /// Reads the base attributes itself instead of calling base, and additionally requires a
        /// ConfLocked attribute.
        /// </summary>
        public override void ReadFromXml(XmlNode Node)
        {
            LogIndex = XmlConvert.ToByte(Node.Attributes["LogIndex"].Value);
            Negation = XmlConvert.ToBoolean(Node.Attributes["Negation"].Value);
            ConfigurationLocked = XmlConvert.ToBoolean(Node.Attributes["ConfLocked"].Value);

            Kind = (InputKind)Enum.Parse(typeof(InputKind), Node.Attributes["Kind"].Value);
            CurveIndex = XmlConvert.ToByte(Node.Attributes["CurveIndex"].Value);
        }

        public override void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("Input");
            
            Writer.WriteAttributeString("LogIndex", XmlConvert.ToString(LogIndex));
            Writer.WriteAttributeString("Negation", XmlConvert.ToString(Negation));
            Writer.WriteAttributeString("ConfLocked", XmlConvert.ToString(ConfigurationLocked));

            Writer.WriteAttributeString("Kind", Kind.ToString());
            Writer.WriteAttributeString("CurveIndex", XmlConvert.ToString(CurveIndex));
            Writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Plain input table; the Ext variant only swaps the item type and the table code.
    /// </summary>
    public class CfgInputs : CfgSubTableWithItems<CfgInput>
    {
        public CfgInputs(CfgSubTables Parent) : base(Parent) { }
        protected override ICfgSubTableItem NewSubTableItem() { return new CfgInput(this); }
        protected override TableCode GetTabCode() { return TableCode.Inputs; }
    }

    public class CfgInputsExt : CfgInputs
    {
        public CfgInputsExt(CfgSubTables Parent) : base(Parent) { }
        protected override ICfgSubTableItem NewSubTableItem() { return new CfgInputExt(this); }
        protected override TableCode GetTabCode() { return TableCode.InputsExt; }
    }

    #endregion

    #region CfgIntroText
    /// <summary>
    /// Startup text table: a UInt16 alignment value followed by a fixed block of characters,
    /// handled by IntroTextLines.
    /// </summary>
    public class CfgIntroText : CfgSubTable
    {
        /// <summary>
        /// Fixed character count read from binary; 2 × 88 = 176.
        /// </summary>
        public const byte MaxLength = 2 * 88;
        private IntroTextLines lines;

        protected override TableCode GetTabCode() { return TableCode.IntroText; }

        public CfgIntroText(CfgSubTables Parent) : base(Parent) { lines = new IntroTextLines(); }

        /// <summary>
        /// ItemsCount is not used: the layout is always the alignment word followed by 176
        /// characters, in the reader's default encoding.
        /// </summary>
        public override void ReadFromStream(MemoryStream Stream, int ItemsCount)
        {
            BinaryReader reader = new BinaryReader(Stream);

            UInt16 align = reader.ReadUInt16();
            string text = new string(reader.ReadChars(MaxLength));
            Lines.Init(text, align);
        }

        public override void SaveToStream(MemoryStream Stream)
        {
            BinaryWriter writer = new BinaryWriter(Stream);

            writer.Write(Lines.Align);
            writer.Write(Lines.Lines.ToArray());
        }

        public override void ReadFromXml(XmlNode Node) { Lines.ReadFromXml(Node); }
        public override void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteStartElement("SubTable");
            Header.SaveToXml(Writer);
            Lines.SaveToXml(Writer);
            Writer.WriteEndElement();
        }

        public IntroTextLines Lines { get { return lines; } }
    }
    #endregion

    /// <summary>
    /// Common base for configurable I/O entries. It handles the LogIndex and Negation XML
    /// attributes, and derived classes write the enclosing element around them.
    /// </summary>
    public abstract class CfgIO
    {
        public virtual void ReadFromXml(XmlNode Node)
        {
            LogIndex = XmlConvert.ToByte(Node.Attributes["LogIndex"].Value);
            Negation = XmlConvert.ToBoolean(Node.Attributes["Negation"].Value);
        }

        public virtual void SaveToXml(XmlWriter Writer)
        {
            Writer.WriteAttributeString("LogIndex", XmlConvert.ToString(LogIndex));
            Writer.WriteAttributeString("Negation", XmlConvert.ToString(Negation));
        }

        public byte LogIndex { get; set; }
        public bool Negation { get; set; }

        /// <summary>
        /// Defaults to true; only types that override it, such as a locked extended input, report
        /// false.
        /// </summary>
        public virtual bool Enabled { get; } = true;
        public abstract CfgLogicalIO GetLogicalIo();
        public abstract int Index { get; }
        public abstract string Name { get; }
        public abstract string ControllerName { get; }
        public abstract bool NotUsed { get; }
    }
}
