/*
 * Reads and writes one controller history log record in binary form. Parse creates a record bound
 * to its History, and Load chooses a header layout from the controller type and terminal config
 * format. Load then checks that the header used exactly the length the History expects, and reads
 * the data part either as ASCII text or as one byte array per history item, skipping any padding.
 * Save writes the same header layouts by looking up Prefix and Reason again as indexes in the
 * configuration name lists, then writes the data and zero padding. Equality compares time stamp,
 * level, text flag, the identity of Prefix and Reason, and then data or text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Entities {

    /// <summary>
    /// History log record.
    /// </summary>
    public class HistoryRecord : IEquatable<HistoryRecord> {

        /// <summary>
        /// Containing history object.
        /// </summary>
        private readonly History _history;

        /// <summary>
        /// Identifies values as format of text. Instead of Levels and Reasons structure.
        /// </summary>
        private bool _isTextRecord;

        /// <summary>
        /// Creates void history record for this history log.
        /// </summary>
        /// <param name="history"></param>
        private HistoryRecord(History history) {
            // Every property stays unset until Load runs, so Parse, which calls both, is how
            // records are made.
            _history = history;
        }

        /// <summary>
        /// Color mode for current history record.
        /// </summary>
        public HistoryRecordColorMode ColorMode {
            // Only the IL3, ID format 3 and IGS-NT format 7 headers set Level, so records read
            // with any other header get Undefined. Levels 0 to 5 map to named modes; any other
            // value (the 3-bit field allows up to 7) gives Unknown.
            get {
                if (Level == null) {
                    return HistoryRecordColorMode.Undefined;
                }

                switch (Level.Value) {
                    case 0:
                        return HistoryRecordColorMode.Info;
                    case 1:
                        return HistoryRecordColorMode.Level1;
                    case 2:
                        return HistoryRecordColorMode.Level2;
                    case 3:
                        return HistoryRecordColorMode.Level3;
                    case 4:
                        return HistoryRecordColorMode.Start;
                    case 5:
                        return HistoryRecordColorMode.Stop;
                    default:
                        return HistoryRecordColorMode.Unknown;
                }
            }
        }

        /// <summary>
        /// Measured binary values.
        /// </summary>
        public List<byte[]> Data { get; private set; }

        /// <summary>
        /// Identifies invalid history record.
        /// </summary>
        public bool IsInvalid { get; private set; }

        /// <summary>
        /// Optional record level.
        /// </summary>
        public ushort? Level { get; private set; }

        /// <summary>
        /// Optional prefix.
        /// </summary>
        public IName Prefix { get; private set; }

        /// <summary>
        /// Optional reason.
        /// </summary>
        public IName Reason { get; private set; }

        /// <summary>
        /// Text alias for measured values.
        /// </summary>
        public string TextData { get; private set; }

        /// <summary>
        /// History record time stamp.
        /// </summary>
        public HistoryTimeStamp TimeStamp { get; private set; }

        /// <summary>
        /// Configuration version for this history record.
        /// </summary>
        private ConfigurationVersion ConfigurationVersion {
            get {
                // Read through the containing history on every access; its ControllerType and
                // ConfigFormatTerminal pick the header layout in both Load and Save.
                return _history.Configuration.ConfigurationVersion;
            }
        }

        /// <summary>
        /// Parses history record from binary data stream.
        /// </summary>
        /// <param name="history"></param>
        /// <param name="binaryReader"></param>
        /// <returns></returns>
        public static HistoryRecord Parse(History history, BinaryReader binaryReader) {
            // Load needs the History set by the constructor, because every header and data length
            // comes from it.
            HistoryRecord result = new HistoryRecord(history);
            result.Load(binaryReader);

            return result;
        }

        /// <summary>
        /// Saves this history record to binary data stream.
        /// </summary>
        /// <param name="binaryWriter"></param>
        public void Save(BinaryWriter binaryWriter) {
            // The branch must pick the same layout Load would pick, or the written header will not
            // match the length Load checks. Header sizes are 12 bytes for IL3, ID format 3 and
            // IGS-NT format 7 (2 + 1 + 9), 9 bytes for ID/ID-Mobile and older IGS-NT (2 + 7), and
            // 8 bytes for IL-NT (2 + 6).
            switch (ConfigurationVersion.ControllerType) {
                case ControllerType.IM:
                    if (ConfigurationVersion.ConfigFormatTerminal >= 3) {
                        SaveHeaderIdFormat3(binaryWriter);
                    } else {
                        SaveHeaderIdOrIdMobile(binaryWriter);
                    }
                    break;
                case ControllerType.InteliMobile:
                    SaveHeaderIdOrIdMobile(binaryWriter);
                    break;
                case ControllerType.IGSNT:
                    if (ConfigurationVersion.ConfigFormatTerminal >= 7) {
                        SaveHeaderIgsNtFormat7(binaryWriter);
                    } else {
                        SaveHeaderIgsNt(binaryWriter);
                    }
                    break;
                case ControllerType.ILNT:
                case ControllerType.ILNT_GC:
                case ControllerType.ILNT_BK_GC:
                    SaveHeaderIlNt(binaryWriter);
                    break;
                case ControllerType.AI_NT:
                    throw new NotImplementedException();
                case ControllerType.IL3_AMF:
                case ControllerType.IL3_MRS:
                case ControllerType.IL3_MCB:
                case ControllerType.IL3_GC:
                case ControllerType.IL3_BK_GC:
                case ControllerType.IL3_SYNC:
                case ControllerType.IL3_BTB:
                case ControllerType.IL3_BB:
                    SaveHeaderIL3(binaryWriter);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Text records pass the record data length to the writer, so the text fills the same
            // span that Load reads with ReadStringNullTerminated.
            var historyDataLength = _history.GetHistoryRecordDataLength();
            if (_isTextRecord) {
                binaryWriter.Write(TextData, Encoding.ASCII, historyDataLength);
            } else {
                // The item arrays are written in list order, which is the order of
                // HistoryDescription that Load read them in.
                foreach (var dataValue in Data) {
                    binaryWriter.Write(dataValue);
                }
                // Pads with zeros up to the record data length. For example, a record length of 20
                // and a description length of 16 gives 4 zero bytes; a description longer than the
                // record gives 0 through Math.Max.
                binaryWriter.Write(new byte[Math.Max(0, historyDataLength - _history.HistoryDescription.DataLength)]);
            }
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type. 
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(HistoryRecord other) {
            // A null argument, including a non-HistoryRecord passed through Equals(object),
            // compares unequal.
            if (other == null) {
                return false;
            }
            // If this time stamp is non-null it is compared with CompareTo; if it is null, the two
            // count as equal only when the other is null too. Reason and Prefix must be the very
            // same name instances, which holds when both records took them from the same
            // configuration.
            if ((TimeStamp != null ? TimeStamp.CompareTo(other.TimeStamp) != 0 : TimeStamp != other.TimeStamp) ||
                !ReferenceEquals(Reason, other.Reason) ||
                !ReferenceEquals(Prefix, other.Prefix) ||
                Level != other.Level ||
                _isTextRecord != other._isTextRecord) {
                return false;
            }

            if (!_isTextRecord) {
                // Arrays are compared by content in list order, so lists of different item counts
                // or different bytes are unequal.
                return Data.SequenceEqual(other.Data, new ByteArrayComparer());
            }
            return TextData == other.TextData;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object. 
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj) {
            return Equals(obj as HistoryRecord);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode() {
            // The hash mixes only the text flag, level, prefix, reason and text, multiplying by
            // 397 between steps. TimeStamp and Data are left out, so records that Equals treats as
            // equal still hash alike.
            int result = _isTextRecord.GetHashCode();
            result = (result * 397) ^ Level.GetHashCode();
            result = (result * 397) ^ (Prefix != null ? Prefix.GetHashCode() : 0);
            result = (result * 397) ^ (Reason != null ? Reason.GetHashCode() : 0);
            result = (result * 397) ^ (TextData != null ? TextData.GetHashCode() : 0);
            return result;
        }

        /// <summary>
        /// Parses history record from binary reader.
        /// </summary>
        /// <param name="binaryReader"></param>
        private void Load(BinaryReader binaryReader) {
            //Header
            long posStart = binaryReader.Position;
            // The switch must mirror Save's choice of layout. Each LoadHeader method reads a fixed
            // byte count that is checked right after.
            switch (ConfigurationVersion.ControllerType) {
                case ControllerType.IM:
                    if (ConfigurationVersion.ConfigFormatTerminal >= 3) {
                        LoadHeaderIdFormat3(binaryReader);
                    } else {
                        LoadHeaderIdOrIdMobile(binaryReader);
                    }
                    break;
                case ControllerType.InteliMobile:
                    LoadHeaderIdOrIdMobile(binaryReader);
                    break;
                case ControllerType.IGSNT:
                    if (ConfigurationVersion.ConfigFormatTerminal >= 7) {
                        LoadHeaderIgsNtFormat7(binaryReader);
                    } else {
                        LoadHeaderIgsNt(binaryReader);
                    }
                    break;
                case ControllerType.IM_BTB: //IM_BTB & IL_DUAL - Not existing
                case ControllerType.ILNT:
                case ControllerType.ILNT_GC:
                case ControllerType.ILNT_BK_GC:
                    LoadHeaderIlNt(binaryReader);
                    break;
                case ControllerType.AI_NT:
                    throw new NotImplementedException();
                case ControllerType.IL3_AMF:
                case ControllerType.IL3_MRS:
                case ControllerType.IL3_MCB:
                case ControllerType.IL3_GC:
                case ControllerType.IL3_BK_GC:
                case ControllerType.IL3_SYNC:
                case ControllerType.IL3_BTB:
                case ControllerType.IL3_BB:
                    LoadHeaderIL3(binaryReader);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            //Assert header length
            long posHeaderLength = binaryReader.Position - posStart;
            // Throws when the chosen header reader consumed a different byte count than the
            // History reports. For example, an IL3 reader uses 12 bytes, so the History must
            // expect 12.
            if (posHeaderLength != _history.GetHistoryRecordHeaderLength()) {
                throw new ApplicationException(string.Format("History record header length is wrong (expected={0}, actual={1}).",
                                                             _history.GetHistoryRecordHeaderLength(), posHeaderLength));
            }

            //Data
            posStart = binaryReader.Position;
            // The data part is always this many bytes, whether it is read as text or as items.
            int historyDataLength = _history.GetHistoryRecordDataLength();
            if (_isTextRecord) {
                //compatibility with IO.BinaryReader
                int length = historyDataLength;
                // Reads a fixed span of the data length. The check below requires that the whole
                // span is consumed, even if the text ends earlier.
                TextData = binaryReader.ReadStringNullTerminated(length, Encoding.ASCII);
            } else {
                Data = new List<byte[]>();
                // Each item takes exactly its ComObject.DataLength bytes, in description order.
                // Save writes them back in this same order.
                foreach (IHistoryItemDescription item in _history.HistoryDescription) {
                    byte[] data = binaryReader.ReadBytes(item.ComObject.DataLength);
                    Data.Add(data);
                }
                // Skips the padding between the summed item lengths and the record data length;
                // Math.Max makes this zero when the items already fill or exceed it.
                binaryReader.ReadBytes(Math.Max(0, historyDataLength - _history.HistoryDescription.DataLength));
            }

            //Assert data length
            long posDataLength = binaryReader.Position - posStart;
            // Throws when the bytes read differ from the record data length. This catches a
            // description whose items exceed the record length, since then no padding is skipped.
            if (posDataLength != historyDataLength) {
                throw new ApplicationException(string.Format("History record data length is wrong (expected={0}, actual={1}).",
                                                             historyDataLength, posDataLength));
            }
        }

        /// <summary>
        /// Shared by both IGS-NT header readers. In ECU diagnostic mode the prefix is the fixed ECU
        /// name and the reason is taken from EcuPiif. Otherwise prefix index 0 means no prefix, and
        /// the reason comes from CommonNamesDescription. An out-of-range reason index gives a null
        /// Reason instead of throwing.
        /// </summary>
        private void CommonLoadReasonAndPrefix(bool isEcuDiag, ushort reasonIdx, ushort prefixIdx) {
            if (isEcuDiag) {
                Prefix = _history.Configuration.GetFixedName(FixedName.Ecu);
                Reason = reasonIdx < _history.Configuration.AllNamesCategories[NamesCategory.EcuPiif].Count
                             ? _history.Configuration.AllNamesCategories[NamesCategory.EcuPiif][reasonIdx]
                             : null;
            } else {
                Prefix = prefixIdx > 0 ? _history.Configuration.GetPrefixName(prefixIdx) : null;
                Reason = reasonIdx < _history.Configuration.CommonNamesDescription.Count
                             ? _history.Configuration.CommonNamesDescription[reasonIdx]
                             : null;
            }
        }

        /// <summary>
        /// The IL3 header holds a 12-bit reason index and a 2-bit name type in the first word, then
        /// a 5-bit prefix and a 3-bit level in one byte, then a 9-byte Unix time stamp. A prefix of
        /// 0x1F marks the record invalid and 0x1E marks it as text. The type chooses which name
        /// list the reason index points into, in the order Alarm, EvTable, EcuPiif, Reason, which
        /// SaveHeaderIL3 relies on.
        /// </summary>
        private void LoadHeaderIL3(BinaryReader binaryReader) {
            //Record I
            //Time Stamp < 1s accuracy & Text trace
            ushort id = binaryReader.ReadUInt16();
            ushort reasonId = id.GetUInt16(0, 12);
            ushort type = id.GetUInt16(13, 2);
            //Record II
            byte valueAndLevel = binaryReader.ReadByte();
            ushort prefixIdx = valueAndLevel.GetUInt16(0, 5);
            ushort level = valueAndLevel.GetUInt16(5, 3);
            //Values
            IsInvalid = prefixIdx == 0x1F;
            _isTextRecord = prefixIdx == 0x1E;
            NamesCategory? reasonCategory;
            switch (type) {
                case 0:
                    reasonCategory = NamesCategory.Alarm;
                    break;
                case 1:
                    reasonCategory = NamesCategory.EvTable;
                    break;
                case 2:
                    reasonCategory = NamesCategory.EcuPiif;
                    break;
                case 3:
                    reasonCategory = NamesCategory.Reason;
                    break;
                default:
                    reasonCategory = null;
                    break;
            }
            Prefix = prefixIdx > 0 ? _history.Configuration.GetPrefixName(prefixIdx) : null;
            // The reason is null when the type is not mapped or the index is past the end of that
            // category's list.
            Reason = reasonCategory != null && reasonId < _history.Configuration.AllNamesCategories[reasonCategory.Value].Count ? _history.Configuration.AllNamesCategories[reasonCategory.Value][reasonId] : null;
            Level = level;
            //Time stamp
            byte[] timeStamp = binaryReader.ReadBytes(9);
            // A time stamp that cannot be parsed comes back null and makes the record invalid, but
            // the other fields are kept.
            TimeStamp = ParseTimeStamp(timeStamp, TimeStampType.Unix);
            if (TimeStamp == null) {
                IsInvalid = true;
            }
        }

        private HistoryTimeStamp ParseTimeStamp(byte[] timeStamp, TimeStampType timeStampType) {
            // Every header reader passes the configuration version along, so the time stamp is
            // decoded the same way Save encodes it.
            return HistoryTimeStamp.Parse(timeStamp, timeStampType, ConfigurationVersion);
        }

        /// <summary>
        /// ID format 3 keeps a 14-bit reason index, a pre-mortem bit at 14 and a participation bit
        /// at 15, then one byte holding a 5-bit prefix value and a 3-bit level, then a 9-byte time
        /// stamp. When pre-mortem is set, the prefix is the fixed ECU name and the reason comes
        /// from EcuPiif, falling back to the fixed Common name when the index is out of range.
        /// Otherwise the reason comes from EvTable or is null.
        /// </summary>
        private void LoadHeaderIdFormat3(BinaryReader binaryReader) {
            ushort id = binaryReader.ReadUInt16();
            ushort reasonId = id.GetUInt16(0, 14);
            bool checkPreMortem = id.GetBit(14);
            bool hasParticipated = id.GetBit(15);
            byte prefixIdx = binaryReader.ReadByte();
            byte value = prefixIdx.GetByte(0, 5);
            Level = prefixIdx.GetUInt16(5, 3);
            Prefix = checkPreMortem
                         ? _history.Configuration.GetFixedName(FixedName.Ecu)
                         : _history.Configuration.GetPrefixName(value);
            NamesCategory reasonCategory = checkPreMortem ? NamesCategory.EcuPiif : NamesCategory.EvTable;
            if (reasonId < _history.Configuration.AllNamesCategories[reasonCategory].Count) {
                Reason = _history.Configuration.AllNamesCategories[reasonCategory][reasonId];
            } else if (checkPreMortem) {
                Reason = _history.Configuration.GetFixedName(FixedName.Common);
            } else {
                Reason = null;
            }

            TimeStamp = ParseTimeStamp(binaryReader.ReadBytes(9), TimeStampType.None);
            // Invalid either from the 0x1F marker or from an unparsable time stamp; 0x1E marks the
            // data part as text.
            IsInvalid = value == 0x1F || TimeStamp == null;
            _isTextRecord = value == 0x1E;
        }

        /// <summary>
        /// The ID and ID-Mobile header is one word: an 11-bit reason index, a pre-mortem bit at 11,
        /// a participation bit at 12 and a 3-bit prefix number at 13, followed by a 7-byte time
        /// stamp. This layout has no text marker, so these records always read their data as items.
        /// </summary>
        private void LoadHeaderIdOrIdMobile(BinaryReader binaryReader) {
            ushort id = binaryReader.ReadUInt16();
            ushort reasonId = id.GetUInt16(0, 11);
            bool checkPreMortem = id.GetBit(11);
            bool hasParticipated = id.GetBit(12);
            byte nPrefix = id.GetByte(13, 3);
            // Invalid only when the prefix is 7 and the participation bit is set.
            // SaveHeaderIdOrIdMobile writes IsInvalid into that bit to rebuild this pair.
            IsInvalid = nPrefix == 0x07 && hasParticipated;
            Prefix = checkPreMortem
                         ? _history.Configuration.GetFixedName(FixedName.Ecu)
                         : _history.Configuration.GetPrefixName(nPrefix);
            NamesCategory reasonCategory = checkPreMortem ? NamesCategory.EcuPiif : NamesCategory.EvTable;
            if (reasonId < _history.Configuration.AllNamesCategories[reasonCategory].Count) {
                Reason = _history.Configuration.AllNamesCategories[reasonCategory][reasonId];
            } else if (checkPreMortem) {
                Reason = _history.Configuration.GetFixedName(FixedName.Common);
            } else {
                Reason = null;
            }

            byte[] timeStamp = binaryReader.ReadBytes(7);
            TimeStamp = ParseTimeStamp(timeStamp, TimeStampType.None);
            if (TimeStamp == null) {
                IsInvalid = true;
            }
        }

        /// <summary>
        /// The older IGS-NT header is one word: an 11-bit reason index, a mode bit at 11 choosing
        /// ECU diagnostic names, and a 4-bit prefix at 12 to 15, followed by a 7-byte time stamp.
        /// The 4-bit field uses 0x0F for invalid and 0x0E for text.
        /// </summary>
        private void LoadHeaderIgsNt(BinaryReader binaryReader) {
            ushort id = binaryReader.ReadUInt16();
            //Common info
            ushort reasonId = id.GetUInt16(0, 11);
            bool reasonMode = id.GetBit(11);
            byte prefixIdx = id.GetByte(12, 4);
            IsInvalid = prefixIdx == 0x0F;
            _isTextRecord = prefixIdx == 0x0E;
            CommonLoadReasonAndPrefix(reasonMode, reasonId, prefixIdx);
            //Time stamp
            byte[] timeStamp = binaryReader.ReadBytes(7);
            TimeStamp = ParseTimeStamp(timeStamp, TimeStampType.None);
            if (TimeStamp == null) {
                IsInvalid = true;
            }
        }

        /// <summary>
        /// IGS-NT format 7 widens the reason to 14 bits, with the mode bit at 14 and a pre-mortem
        /// bit at 15. A second byte holds a 5-bit prefix and a 3-bit level, and a 9-byte time stamp
        /// follows.
        /// </summary>
        private void LoadHeaderIgsNtFormat7(BinaryReader binaryReader) {
            ushort id = binaryReader.ReadUInt16();
            //Common info
            ushort reasonId = id.GetUInt16(0, 14);
            bool reasonMode = id.GetBit(14);
            bool checkPreMortem = id.GetBit(15);
            byte prefixIdentifierAndLevel = binaryReader.ReadByte();
            //Common info
            ushort prefixIdx = prefixIdentifierAndLevel.GetUInt16(0, 5);
            ushort level = prefixIdentifierAndLevel.GetUInt16(5, 3);
            //Values
            IsInvalid = prefixIdx == 0x1F;
            _isTextRecord = prefixIdx == 0x1E;
            CommonLoadReasonAndPrefix(reasonMode, reasonId, prefixIdx);
            Level = level;
            //Time stamp
            byte[] timeStamp = binaryReader.ReadBytes(9);
            TimeStamp = ParseTimeStamp(timeStamp, TimeStampType.None);
            if (TimeStamp == null) {
                IsInvalid = true;
                // Returning here keeps the pre-mortem flag from being set on a null time stamp.
                // The flag lives only on the time stamp, and SaveHeaderIgsNtFormat7 reads it back
                // from there.
                return;
            }
            TimeStamp.PreMortem = checkPreMortem;
        }

        /// <summary>
        /// The IL-NT header is one word: a 12-bit reason index, a participation bit at 12 and a
        /// 3-bit prefix at 13 to 15, followed by 6 time stamp bytes whose type comes from the
        /// history description. Prefix 0 means no prefix, and reasons always come from
        /// CommonNamesDescription.
        /// </summary>
        private void LoadHeaderIlNt(BinaryReader binaryReader) {
            ushort id = binaryReader.ReadUInt16();
            ushort reasonId = id.GetUInt16(0, 12);
            bool hasParticipated = id.GetBit(12);
            byte nPrefix = id.GetByte(13, 3);
            IsInvalid = nPrefix == 0x07 && hasParticipated;
            Prefix = nPrefix > 0 ? _history.Configuration.GetPrefixName(nPrefix) : null;
            Reason = reasonId < _history.Configuration.CommonNamesDescription.Count
                         ? _history.Configuration.CommonNamesDescription[reasonId]
                         : null;
            byte[] timeStamp = binaryReader.ReadBytes(6);
            //Time stamp
            TimeStamp = ParseTimeStamp(timeStamp, _history.Configuration.HistoryDescription.TimeStampType);
            if (TimeStamp == null) {
                IsInvalid = true;
            }
        }

        /// <summary>
        /// The categories are searched in the same order Load maps the type field, so a category's
        /// position in this list is the type value written. When Reason sits in more than one
        /// category, the first match wins. When Reason is null or not found, ushort.MaxValue is
        /// passed for both fields.
        /// </summary>
        private void SaveHeaderIL3(BinaryWriter binaryWriter) {
            var namesTypesOrder = new List<NamesCategory> {
                NamesCategory.Alarm,
                NamesCategory.EvTable,
                NamesCategory.EcuPiif,
                NamesCategory.Reason
            };
            ushort? featureId = null;
            byte? featureType = null;
            if (Reason != null) {
                foreach (var namesCategory in namesTypesOrder) {
                    int idxOf = _history.Configuration.AllNamesCategories[namesCategory].IndexOf(Reason);
                    if (idxOf > -1) {
                        featureId = (ushort)idxOf;
                        featureType = (byte)namesTypesOrder.IndexOf(namesCategory);
                        break;
                    }
                }
            }

            /*
                 * Format:  --------------------------------------
                 *          | reasonId(12) | type(2) = [tt r i]   |
                 *          |    prefixIdx (5)   |  level(3)       |
                 *          --------------------------------------
                 */
            ushort id = 0;
            id = id.SetBits(featureId ?? ushort.MaxValue, 0, 12);
            id = id.SetBits(featureType ?? ushort.MaxValue, 13, 2);
            binaryWriter.Write(id);
            // The invalid (0x1F) and text (0x1E) markers are used only when Prefix has no index,
            // so a record with a known prefix keeps that index in the field.
            byte? valueAndLevel = (byte?)_history.Configuration.GetPrefixIndex(Prefix);
            if (IsInvalid && valueAndLevel == null) {
                valueAndLevel = 0x1F;
            } else if (_isTextRecord && valueAndLevel == null) {
                valueAndLevel = 0x1E;
            }
            byte timeByte = 0;
            timeByte = timeByte.SetBits(valueAndLevel ?? 0, 0, 5);
            timeByte = timeByte.SetBits((byte)(Level ?? 0), 5, 3);
            binaryWriter.Write(timeByte);
            //Time stamp
            byte[] timeStamp = HistoryTimeStamp.Save((IsInvalid) ? null : TimeStamp, 9, TimeStampType.Unix, ConfigurationVersion);
            binaryWriter.Write(timeStamp);
        }

        /// <summary>
        /// Prefix is checked by reference against the fixed ECU name to rebuild the pre-mortem bit,
        /// and an ECU prefix writes prefix number 0. Prefix 7 stands in only when the record is
        /// invalid and the prefix has no index.
        /// </summary>
        private void SaveHeaderIdOrIdMobile(BinaryWriter binaryWriter) {
            byte? prefixIdentifier = null;
            ushort? feature = null;
            bool ecuCheckPreMortem = Prefix == _history.Configuration.GetFixedName(FixedName.Ecu);
            if (!ecuCheckPreMortem) {
                prefixIdentifier = (byte?)_history.Configuration.GetPrefixIndex(Prefix);
            }
            if (IsInvalid && prefixIdentifier == null) {
                prefixIdentifier = 0x07;
            }
            NamesCategory category = ecuCheckPreMortem ? NamesCategory.EcuPiif : NamesCategory.EvTable;
            int idxOf = _history.Configuration.AllNamesCategories[category].IndexOf(Reason);
            if (idxOf > -1) {
                feature = (ushort)idxOf;
            } else if (ecuCheckPreMortem) {
                feature = 0xFF; //In this case, its not id of the Reason, but it is Preproblem code
            }

            /*
                 * Format:  --------------------------------------
                 *          | reasonId(11) |chkpMt|part|num(3)(v,l)|
                 *          --------------------------------------
                 */
            ushort id = 0;
            // Fields are set from the low bits up: an 11-bit reason, the pre-mortem bit, IsInvalid
            // as the participation bit, and a 3-bit prefix. A reason that is not found, outside
            // the ECU case, passes ushort.MaxValue.
            id = id.SetBits(feature ?? ushort.MaxValue, 0, 11);
            id = id.SetBit(ecuCheckPreMortem, 11);
            id = id.SetBit(IsInvalid, 12);
            id = id.SetBits(prefixIdentifier ?? 0, 13, 3);
            binaryWriter.Write(id);
            //Time stamp
            byte[] timeStamp = HistoryTimeStamp.Save(TimeStamp, 7, TimeStampType.None, ConfigurationVersion);
            binaryWriter.Write(timeStamp);
        }

        /// <summary>
        /// Writes the same 12-byte layout LoadHeaderIdFormat3 reads. Bit 15, read back as
        /// participation, is never set here and stays 0.
        /// </summary>
        private void SaveHeaderIdFormat3(BinaryWriter binaryWriter) {
            byte? prefixIdx = null;
            ushort? reasonIdx = null;
            bool ecuCheckPreMortem = Prefix == _history.Configuration.GetFixedName(FixedName.Ecu);
            if (!ecuCheckPreMortem) {
                prefixIdx = (byte?)_history.Configuration.GetPrefixIndex(Prefix);
            }
            if (IsInvalid && prefixIdx == null) {
                prefixIdx = 0x1F;
            } else if (_isTextRecord && prefixIdx == null) {
                prefixIdx = 0x1E;
            }
            NamesCategory category = ecuCheckPreMortem ? NamesCategory.EcuPiif : NamesCategory.EvTable;
            int idxOf = _history.Configuration.AllNamesCategories[category].IndexOf(Reason);
            if (idxOf > -1) {
                reasonIdx = (ushort)idxOf;
            }

            ushort id = 0;
            id = id.SetBits(reasonIdx ?? ushort.MaxValue, 0, 14);
            id = id.SetBit(ecuCheckPreMortem, 14);
            binaryWriter.Write(id);

            // The low 5 bits hold the prefix or marker, and the high 3 bits hold Level, which is 0
            // when Level is null.
            byte prefIdLevel = 0;
            prefIdLevel = prefIdLevel.SetBits(prefixIdx ?? 0, 0, 5);
            prefIdLevel = prefIdLevel.SetBits((byte?)Level ?? 0, 5, 3);
            binaryWriter.Write(prefIdLevel);
            //Time stamp
            byte[] timeStamp = HistoryTimeStamp.Save(TimeStamp, 9, TimeStampType.None, ConfigurationVersion);
            binaryWriter.Write(timeStamp);
        }

        /// <summary>
        /// Same steps as the format-7 writer, but the prefix field is 4 bits wide, so the invalid
        /// and text markers are 0x0F and 0x0E, matching LoadHeaderIgsNt.
        /// </summary>
        private void SaveHeaderIgsNt(BinaryWriter binaryWriter) {
            byte? prefixIdx = null;
            ushort? reasonIdx = null;
            bool ecuCheckPiif = Prefix == _history.Configuration.GetFixedName(FixedName.Ecu);
            if (!ecuCheckPiif) {
                prefixIdx = (byte?)_history.Configuration.GetPrefixIndex(Prefix);
            }
            if (IsInvalid && prefixIdx == null) {
                prefixIdx = 0x0F;
            } else if (_isTextRecord && prefixIdx == null) {
                prefixIdx = 0x0E;
            }
            NamesCategory category = ecuCheckPiif ? NamesCategory.EcuPiif : NamesCategory.EvTable;
            int idxOf = _history.Configuration.AllNamesCategories[category].IndexOf(Reason);
            if (idxOf > -1) {
                reasonIdx = (ushort)idxOf;
            }

            /*
                 * Format:  --------------------------------------
                 *          | reasonId(11) | type(1) | num(4)    |
                 *          --------------------------------------
                 */
            ushort id = 0;
            id = id.SetBits(reasonIdx ?? ushort.MaxValue, 0, 11);
            id = id.SetBit(ecuCheckPiif, 11);
            id = id.SetBits(prefixIdx ?? 0, 12, 4);
            binaryWriter.Write(id);
            //Time stamp
            byte[] timeStamp = HistoryTimeStamp.Save(TimeStamp, 7, TimeStampType.None, ConfigurationVersion);
            binaryWriter.Write(timeStamp);
        }

        /// <summary>
        /// The mode bit comes from whether Prefix is the fixed ECU name. Bit 15 copies the time
        /// stamp's pre-mortem flag, and is false when there is no time stamp.
        /// </summary>
        private void SaveHeaderIgsNtFormat7(BinaryWriter binaryWriter) {
            byte? prefixIdx = null;
            ushort? reasonIdx = null;
            bool ecuCheckPiif = Prefix == _history.Configuration.GetFixedName(FixedName.Ecu);
            if (!ecuCheckPiif) {
                prefixIdx = (byte?)_history.Configuration.GetPrefixIndex(Prefix);
            }
            if (IsInvalid && prefixIdx == null) {
                prefixIdx = 0x1F;
            } else if (_isTextRecord && prefixIdx == null) {
                prefixIdx = 0x1E;
            }
            NamesCategory category = ecuCheckPiif ? NamesCategory.EcuPiif : NamesCategory.EvTable;
            int idxOf = _history.Configuration.AllNamesCategories[category].IndexOf(Reason);
            if (idxOf > -1) {
                reasonIdx = (ushort)idxOf;
            }

            /*
                 * Format:  --------------------------------------
                 *          | reasonId(14) | mode(1) | pMrtm(1)  |
                 *          --------------------------------------
                 *          | prefixIdx(5) |   level(3)          |
                 *          --------------------------------------
                 */
            ushort id = 0;
            id = id.SetBits(reasonIdx ?? ushort.MaxValue, 0, 14);
            id = id.SetBit(ecuCheckPiif, 14);
            id = id.SetBit(TimeStamp?.PreMortem ?? false, 15);
            binaryWriter.Write(id);

            byte prefIdLevel = 0;
            prefIdLevel = prefIdLevel.SetBits(prefixIdx ?? 0, 0, 5);
            prefIdLevel = prefIdLevel.SetBits((byte?)Level ?? 0, 5, 3);
            binaryWriter.Write(prefIdLevel);
            //Time stamp
            byte[] timeStamp = HistoryTimeStamp.Save(TimeStamp, 9, TimeStampType.None, ConfigurationVersion);
            binaryWriter.Write(timeStamp);
        }

        /// <summary>
        /// For IL-NT there is no ECU case: the prefix index comes straight from the configuration,
        /// with 7 used only for an invalid record that has none. The reason index is searched in
        /// CommonNamesDescription, matching LoadHeaderIlNt.
        /// </summary>
        private void SaveHeaderIlNt(BinaryWriter binaryWriter) {
            ushort? reasonIdx = null;
            byte? prefixIdx = (byte?)_history.Configuration.GetPrefixIndex(Prefix);
            if (IsInvalid && prefixIdx == null) {
                prefixIdx = 7;
            }
            int idxOf = _history.Configuration.CommonNamesDescription.IndexOf(Reason);
            if (idxOf > -1) {
                reasonIdx = (ushort)idxOf;
            }
            ushort id = 0;
            id = id.SetBits(reasonIdx ?? ushort.MaxValue, 0, 12);
            id = id.SetBit(IsInvalid, 12);
            id = id.SetBits(prefixIdx ?? 0, 13, 3);
            binaryWriter.Write(id);
            //Time stamp
            byte[] timeStamp = HistoryTimeStamp.Save(TimeStamp, 6, _history.Configuration.HistoryDescription.TimeStampType, ConfigurationVersion);
            binaryWriter.Write(timeStamp);
        }

        /// <summary>
        /// Compares byte arrays by content for Equals. The hash is just the array length, which is
        /// always equal for arrays with equal content.
        /// </summary>
        private class ByteArrayComparer : IEqualityComparer<byte[]> {
            public bool Equals(byte[] x, byte[] y) {
                return x.SequenceEqual(y);
            }

            public int GetHashCode(byte[] obj) {
                return obj.Length;
            }
        }
    }
}
