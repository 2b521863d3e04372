/*
 * Decodes one ten-byte history record: a two-byte reason code, a description byte, three data
 * bytes and a four-byte time stamp in tenths. The description byte holds the record type in its
 * low two bits, the not-confirmed flag in bit 6 and the active flag in bit 7. The display
 * properties turn these into texts and icons through the archive's user texts and the
 * configuration's icon tables. For ECU records the data bytes carry a fault code and a failure
 * indicator that are formatted into the reason text. All lookups go through the parent History to
 * its archive.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using FenteVo.Library.EngineControlUnit;

namespace FenteVo.NanoEdit.Configuration
{
    public class HistoryItem
    {
        /// <summary>
        /// The values 0 to 3 match the low two bits of the description byte, so every bit pattern
        /// maps to a member.
        /// </summary>
        public enum RecordType
        {
            Event,
            Yellow,
            Red,
            ECU
        }

        private History parent;

        /// <summary>
        /// Reason of the record - as index to the UserTexts
        /// </summary>
        private ushort reason;

        /// <summary>
        /// Type of the record, confirm status, active state
        /// </summary>
        private byte description;

        /// <summary>
        /// With the 2-byte reason, the 1-byte description and the 4-byte time stamp, this makes the
        /// 10 bytes that History.ItemSize assumes.
        /// </summary>
        private const byte dataSize = 3;

        /// <summary>
        /// 3 bytes of additional data
        /// </summary>
        private byte[] data;

        private uint timeStamp;

        public HistoryItem(History parent)
        {
            this.parent=parent;
        }

        public void ReadFromStream(MemoryStream historyStream)
        {
            BinaryReader reader = new BinaryReader(historyStream);
            // Fields are read in file order, little-endian as BinaryReader reads them; the reader
            // is not disposed, since disposing it would close the shared stream.
            reason = reader.ReadUInt16();
            description = reader.ReadByte();
            data = reader.ReadBytes(dataSize);
            timeStamp = reader.ReadUInt32();
        }

        public void ReadFromXml(XmlNode node)
        {
            reason=XmlConvert.ToUInt16(node.Attributes["Reason"].Value);
            description = XmlConvert.ToByte(node.Attributes["Description"].Value);
            data = DataParser.StringToRawData(node.Attributes["RawData"].Value);
            timeStamp = XmlConvert.ToUInt32(node.Attributes["TimeStamp"].Value);
        }

        public void SaveToXml(XmlWriter writer)
        {
            // The readable reason is written as an XML comment before the element, so saving needs
            // the archive's texts and, for ECU records, the configured ECU; XmlWriter rejects
            // comment text that contains two hyphens in a row or ends in a hyphen.
            writer.WriteComment(ReasonAsString);
            writer.WriteStartElement("HistoryItem");
            writer.WriteAttributeString("Reason", XmlConvert.ToString(Reason));
            writer.WriteAttributeString("Description", XmlConvert.ToString(Description));
            writer.WriteAttributeString("RawData", DataParser.RawDataToString(Data));
            writer.WriteAttributeString("TimeStamp", XmlConvert.ToString(this.timeStamp));
            writer.WriteEndElement();
        }

        public ushort Reason { get { return reason; } }
        public byte Description { get { return description; } }
        public byte[] Data { get { return data; } }
        /// <summary>
        /// The stored count is in tenths, so 12345 becomes 1234.5.
        /// </summary>
        public decimal TimeStamp { get { return (decimal)timeStamp / 10; } }
        /// <summary>
        /// The three data bytes form a little-endian 24-bit number kept to its low 19 bits; the
        /// bytes 0x34, 0x12, 0x0B give 0x0B1234, masked to 0x31234.
        /// </summary>
        public uint EcuSpn
        {
            get
            {
                //returns SPN of the ECU error described by this record
                return (((uint)data[2] << 16) | ((uint)data[1] << 8) | ((uint)data[0])) & (uint)0x7FFFF; 
            }
        }
        /// <summary>
        /// The failure indicator is the top five bits of the third data byte, the bits the
        /// fault-code mask drops; for 0x0B it is 1.
        /// </summary>
        public byte EcuFmi
        {
            get
            {
                //returns FMI of the ECU error described by this record
                return (byte)(Data[2] >> 3); 
            }
        }


        /// <summary>
        /// Gets the reason as formatted string
        /// </summary>
        public string ReasonAsString
        {
            get
            {
                // For ECU records the base reason text is a format string taking the fault-code
                // text as {0} and the failure text as {1}.
                if (Type == RecordType.ECU)
                {
                    string strBase = Archive.UserTexts.GetText("hir" + Reason.ToString());
                    string SPN = string.Format("ecu{0}spn{1}", Archive.Cfg.SubTables.ConfiguredEcu.EngineCode, EcuSpn);
                    bool found;
                    SPN = Archive.UserTexts.GetText(SPN, out found);
                    if (!found)
                    {
                        SPN = null;
                        if (Archive.Cfg.SubTables.ConfiguredEcu.EcuFile != null)
                            SPN = Archive.Cfg.SubTables.ConfiguredEcu.EcuFile.DiagCodes.GetName(EcuSpn);
                        if (SPN == null) SPN = EcuSpn.ToString();
                    }
                    string FMI = string.Format("ecu{0}fmi{1}", Archive.Cfg.SubTables.ConfiguredEcu.EngineCode, EcuFmi);
                    FMI = Archive.UserTexts.GetText(FMI, out found);
                    if (!found)
                    {
                        FMI = EcuFmi.ToString();
                    }
                    return string.Format(strBase, SPN, FMI);
                }
                else
                    return Archive.UserTexts.GetText("hir" + Reason.ToString());
            }
        }

        /// <summary>
        /// Gets the timestamp as formatted string
        /// </summary>
        public string TimeStampAsString
        {
            get
            {
                // One decimal place is always shown, with the current culture's separator, so 12
                // prints as 12.0.
                return string.Format("{0:0.0}", this.TimeStamp);
            }
        }


        /// <summary>
        /// Gets the type of the record
        /// </summary>
        public RecordType Type
        {
            get
            {
                // Description 0x82 gives type Red (2), and its bit 7 marks the record active.
                return (RecordType)(Description & 0x03);
            }
        }

        /// <summary>
        /// Gets the type of the record as formatted string
        /// </summary>
        public string TypeAsString
        {
            get
            {
                // The key uses the enum name, for example hitRed.
                return Archive.UserTexts.GetText("hit" + this.Type.ToString());
            }
        }

        public bool NotConfirmed
        {
            get
            {
                return (Description & (1<<6)) > 0;
            }
        }

        public string NotConfirmedAsString
        {
            get
            {
                if (!DisplayActiveAndConfirmed)
                    return string.Empty;
                // Boolean.ToString gives True or False, so the keys are hncTrue and hncFalse.
                return Archive.UserTexts.GetText("hnc" + NotConfirmed.ToString());
            }
        }

        public Image ConfirmedAsIcon
        {
            get
            {
                if (!DisplayActiveAndConfirmed)
                    return Archive.Cfg.SubTables.SupportedIcons.Icon(CfgSupportedIcons.Icons.NONE).Image;

                CfgSupportedIcon icon = null; 
                // Only red records get a confirmation icon; for yellow ones icon stays null, and
                // they fall back to the empty icon.
                if (Type == RecordType.Red)
                {
                    if (NotConfirmed)
                        icon = Archive.Cfg.SubTables.SupportedIcons.Icon(CfgSupportedIcons.Icons.HIST_ALARM_ACT);
                    else
                        icon = Archive.Cfg.SubTables.SupportedIcons.Icon(CfgSupportedIcons.Icons.HIST_ALARM_CONF);
                }
                if (icon == null)
                    return Archive.Cfg.SubTables.SupportedIcons.Icon(CfgSupportedIcons.Icons.NONE).Image;
                // Active records use the inverted image.
                if(Active)
                    return icon.ImageInverted;
                return icon.Image;

            }
        }

        public Boolean Active
        {
            get
            {
                return (Description & (1 << 7)) > 0;
            }
        }

        public String ActiveAsString
        {
            get
            {
                if (!DisplayActiveAndConfirmed)
                    return string.Empty;
                return Archive.UserTexts.GetText("hia" + Active.ToString());
            }
        }

        public Boolean DisplayActiveAndConfirmed
        {
            get
            {
                // True only for Yellow and Red: Event has the value 0 and ECU is excluded by name.
                return (Type != RecordType.ECU) && ((int)Type != 0);
            }
        }

        public Image ReasonAsIcon
        {
            get
            {
                // Returns null when no icon is configured for the reason code.
                CfgSupportedIcon icon = Archive.Cfg.SubTables.HistoryIcons.FindIcon(Reason);
                if (icon == null)
                    return null;
                if (Active)
                    return icon.ImageInverted;
                return icon.Image;
            }
        }

        

        /// <summary>
        /// Found by a reference search of the parent list, so each call scans it; an item not in
        /// the list gives -1.
        /// </summary>
        public int Index { get { return parent.IndexOf(this); } }
        /// <summary>
        /// Shown one-based with at least two digits: position 0 gives 01 and position 122 gives
        /// 123.
        /// </summary>
        public string IndexAsString { get { return String.Format("{0:00}", Index + 1); } }

        public InteliNanoArchive Archive { get { return parent.Archive; } }
    }
}
