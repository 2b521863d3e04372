/*
 * Decodes binary configuration tables of the ILNT family into group, value, parameter and command
 * description objects. The abstract loader holds the base format's header offsets and the bit
 * layouts of its records. A chain of format subclasses changes that layout step by step. The
 * static layout is built first. The dynamic step then reads per-table flags from the stream, and
 * these flags decide how the record readers parse later records. The access level and the password
 * flag read in the dynamic step are kept in fields and applied to each command loaded after it.
 */
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;
using System.Collections.Generic;

namespace FenteVo.Controller.Configuration
{
    #region ConfigurationTableLoaderCommon for ILNT

    /// <summary>
    /// This class is base for all ConfigurationTableLoader*ILNT*  loader class.
    /// </summary>
    public abstract class ConfigurationTableLoaderILNT : ConfigurationTableLoader
    {
        /// <summary>
        /// Set by LoadAccessModeInfo from the table header; when true,
        /// DynamicInitConfigurationTableLoadInfo reports AccessMode.None instead of Level0.
        /// </summary>
        bool _disablePasswordLevels;
        /// <summary>
        /// Access level given to every command by LoadCommandDescriptionFromStream; stays 0 until
        /// LoadAccessModeInfo runs, and is reset to 0 there when the header has no offset for it.
        /// </summary>
        int _cmdAccessLevel;

        protected ConfigurationTableLoaderILNT(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }

        /// <summary>
        /// Reads one group header, fills the given group, then jumps to the group's item list and
        /// reads it. The header is two words plus an item-list offset word, and a mask word when
        /// masks for groups are supported. That makes it 6 or 8 bytes, so the support flag must
        /// match the table or every later read is misaligned.
        /// </summary>
        public override void LoadGroupDescriptionFromStream(
            BinaryReader binaryReader, GroupDescription group, int groupIndex, ConfigurationTableTerminal loadedConfiguration)
        {
            ulong word = (ulong)binaryReader.ReadUInt16();
            // The low 12 bits hold the item count, so a group can list at most 4095 items; bit 12
            // marks the group invisible externally.
            int numOfItems = (int)BitsOperator.GetUInt16(word, 0, 12);
            bool isInvisibleExternal = BitsOperator.GetBit(word, 12);

            word = (ulong)binaryReader.ReadUInt16();
            // Name index is bits 0..9; bit 10 is not read, bit 11 marks the group as sealed.
            int groupNameIndex = (int)BitsOperator.GetUInt16(word, 0, 10);   //  10 bits.
            bool isSealed = BitsOperator.GetBit(word, 11);

            bool isHiddenSetpoint = false;
            bool isHiddenValue = false;
            // Bits 12 and 13 carry hidden flags only in formats that support hiding items; in
            // earlier formats they are ignored and both stay false.
            if (ConfigurationTableLoadInfo.IsSupportedHidingItems)
            {
                isHiddenSetpoint = BitsOperator.GetBit(word, 12);
                isHiddenValue = BitsOperator.GetBit(word, 13);
            }

            // Used below directly as the stream position, so it is an absolute offset within the
            // table, not one relative to this header.
            int descriptionsItemsOffset = binaryReader.ReadUInt16();
            int mask = 0;
            if (ConfigurationTableLoadInfo.IsSupportedMaskForGroup)
            {
                mask = binaryReader.ReadUInt16();
            }

            // Group names are looked up in the in/out names category, not in a group-specific one.
            IName nameDescription = this.InternalGetNameReference(NamesCategory.InOutNames, groupNameIndex);

            group.Mask = mask;
            group.IsInvisibleExternal = isInvisibleExternal;
            group.ContentsIdentification = 0;
            group.NameDescription = nameDescription;
            group.IsSealedGroup = isSealed;
            group.SetHiddenByType(CommunicationObjectType.Setpoint, isHiddenSetpoint);
            group.SetHiddenByType(CommunicationObjectType.Value, isHiddenValue);

            // The reader sits just past this group's header here; saving it lets the caller
            // continue with the next group header after the jump to the item list.
            long backupPosition = binaryReader.BaseStream.Position;
            binaryReader.BaseStream.Position = descriptionsItemsOffset;
            // Each item is 2 bytes, or 4 when a per-item mask follows, so 5 items span 10 or 20
            // bytes starting at descriptionsItemsOffset.
            for (int i = 0; i < numOfItems; i++)
            {
                group.Add(LoadGroupItemDescriptionFromStream(binaryReader));
            }

            binaryReader.BaseStream.Position = backupPosition;
        }

        /// <summary>
        /// Reads two conversion switches from one header byte and restores the stream position in
        /// the finally block, so the caller's position is kept even if a read throws.
        /// </summary>
        public override IConversionSwitchSettings LoadConversionSwitchSettingsFromStream(BinaryReader binaryReader)
        {
            long backupPosition = binaryReader.BaseStream.Position;

            try
            {
                ConversionSwitchSettings conversionSwitchSettings = new ConversionSwitchSettings();
                // Fixed header offset for this format family; it does not come from the load-info
                // table.
                binaryReader.BaseStream.Position = 68;
                byte oneByte = binaryReader.ReadByte();
                // A one-bit field at bit 7 selects the SI/US group value, and the one-bit field at
                // bit 6 selects the power format value.
                conversionSwitchSettings.SetConversionGroupCurrentValue(ConversionGroupType.SItoUS, BitsOperator.GetByte(oneByte, 7, 1));
                conversionSwitchSettings.SetConversionGroupCurrentValue(ConversionGroupType.PowerFormat, BitsOperator.GetByte(oneByte, 6, 1));

                return conversionSwitchSettings;
            }
            finally
            {
                binaryReader.BaseStream.Position = backupPosition;
            }

        }

        /// <summary>
        /// Loads ALL_COMMANDS_ACCESS_LEVEL value and PASSWORD_LEVELS_DISABLED flag
        /// </summary>
        /// <param name="binaryReader"></param>
        protected virtual void LoadAccessModeInfo(BinaryReader binaryReader)
        {
            // Reset first so that a table without an offset for this field yields level 0 rather
            // than a value left from an earlier load.
            _cmdAccessLevel = 0;
            if (ConfigurationTableLoadInfo.AllCommandsAccessLevelOffset.HasValue)
            {
                // The reader is moved without being restored, so callers must not rely on the
                // position after this method returns.
                binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.AllCommandsAccessLevelOffset.Value;
                _cmdAccessLevel = binaryReader.ReadByte();
            }

            binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.PasswordLevelsDisabledOffset;
            byte b = binaryReader.ReadByte();
            // Only bit 0 of the byte is the password-levels-disabled flag; the other bits are not
            // read here.
            _disablePasswordLevels = BitsOperator.GetBit(b, 0);
        }

        /// <summary>
        /// Does nothing in the base format; Format6 overrides it, and in this code it is only
        /// called from Format6's dynamic initialisation.
        /// </summary>
        protected virtual void LoadNoInteliProMaskFlag(BinaryReader binaryReader)
        {
        }


        /// <summary>
        /// Builds the header layout description for the base ILNT format. Each derived format calls
        /// this base version first and then changes or adds entries on the same object, so later
        /// assignments there take precedence over the values set here.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // Command names use header offset 130 for their count, the same offset as
            // NumDiagNamesOffset. In/out name counts and the parameter first-name index both sit
            // at offset 74.
            _configurationTableLoadInfo = new ConfigurationTableLoadInfo()
            {

                NumLanguagesOffset = 7,
                ApplVersionOffset = 14,
                NumValuesCatIOffset = 18,
                IsNumOfValuesByte = true,
                IsLenOfValuesDataByte = false,
                IsLenOfValueStatesDataByte = true,
                PerValuesCatIOffset = 34,
                IsSupportedOneTimeCategoryValues = false,
                NumParametersCatPOffset = 44,
                SearchParametersOffset = 56,
                NumHistFieldsOffset = 60,
                IsNumHistFieldsByte = true,
                IsHistItemDescriptionWord = false,
                NumCommandsOffset = 64,
                NumDiagNamesOffset = 130,
                NumGroupsOffset = 69,
                IsNumOfGroupsByte = true,
                DescrGroupsItemOffset = 70,
                DescrLangOffset = 80,



                StateIndexForNoState = 1023,
                ApplicationVersionType = ApplicationVersionType.MajorMinorPatch,

                LangNameMaxLength = 14,
                DescrLangItemLength = 44,

                DescrNamesItemOffset = 0,
                NameOffsetsIsInLangItem = true,
                NamesArrayOffsetsAreAbsolute = true,
                CategoryForParameterNames = NamesCategory.InOutNames,

                AllCommandsAccessLevelOffset = 120,
                PasswordLevelsDisabledOffset = 121,
                IsSupportedMaskForComObjectInGroup = false,
                IsSupportedMaskForGroup = false,
                IsSupportedHidingItems = false,
                IsSupportedBitPrefix = false,
                IsSupportedRunHoursTimeStampFlag = false,
                IsRunHoursTimeStampFlagDeterminedByTimeComObject = true,

                ConfigurationNamesOffsetCollection = new List<ConfigurationNamesOffsetDescription>()
                {
                    new ConfigurationNamesOffsetDescription {
                        // Parameter names use the in/out category (CategoryForParameterNames),
                        // while a separate parameter names entry gives its own count offset 72 and
                        // first-name index offset 74.
                        NamesCategory = NamesCategory.InOutNames,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 74,
                        TabNamesOffset = 20,
                        MaxNameLength = 14,
						ReplaceUnderscores = true,
						NameItemType = typeof(NameDescription)
                    },
                new ConfigurationNamesOffsetDescription {
                        NamesCategory = NamesCategory.ParameterNames,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 72,
                        FirstNameIndexOffset = 74,
                        TabNamesOffset = 20,
                        MaxNameLength = 14,
						ReplaceUnderscores = true,
						NameItemType = typeof(NameDescription)
                    },
                new ConfigurationNamesOffsetDescription {
                        NamesCategory = NamesCategory.SetpointNames,
                        NumNamesIsInHeader = true,
                        NumNamesIsByte = true,
                        NumNamesOffset = 60,
                        TabNamesOffset = 28,
                        MaxNameLength = 4,
						ReplaceUnderscores = true,
						NameItemType = typeof(NameDescription)
                    },
                new ConfigurationNamesOffsetDescription {
                        NamesCategory = NamesCategory.ValueNames,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 76,
                        TabNamesOffset = 32,
                        MaxNameLength = 4,
						ReplaceUnderscores = true,
						NameItemType = typeof(NameDescription)
                    },
                new ConfigurationNamesOffsetDescription {
                        NamesCategory = NamesCategory.CommandNames,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 130,
                        TabNamesOffset = 24,
                        MaxNameLength = 14,
						ReplaceUnderscores = true,
						NameItemType = typeof(NameDescription)
                    },
              }
            };
        }

        /// <summary>
        /// Per-table part of the layout: it reads header flags from the stream, so it must run
        /// after the static initialisation and before records whose parsing depends on those flags.
        /// </summary>
        internal override void DynamicInitConfigurationTableLoadInfo(BinaryReader binaryReader)
        {
            LoadAccessModeInfo(binaryReader);
            // For example, if bit 0 at PasswordLevelsDisabledOffset (121) is set, the table gets
            // AccessMode.None; otherwise it gets Level0.
            _configurationTableLoadInfo.SupportedAccessMode = _disablePasswordLevels ? AccessMode.None : AccessMode.Level0;
        }

        /// <summary>
        /// A value record is two little-endian dwords. The first holds the name, unit and
        /// multiplier indices plus the analog bar flag. The second holds the type, state,
        /// visibility, low-alarm and first-description fields.
        /// </summary>
        internal override void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, BinaryReader binaryReader)
        {
            // Layout of this dword: bits 0..9 numeric name, 10..19 unit name, 21 analog bar,
            // 22..31 multiplier; bit 20 is not read.
            ulong dword = binaryReader.ReadUInt32();
            int numericNameIndex = (int)BitsOperator.GetUInt16(dword, 0, 10);  //  10 bits.
            int unitNameIndex = (int)BitsOperator.GetUInt16(dword, 10, 10);   //  10 bits.
            bool showAnalogBar = BitsOperator.GetBit(dword, 21);
            int multiplierIndex = (int)BitsOperator.GetUInt16(dword, 22, 10);  //  10 bits.

            dword = binaryReader.ReadUInt32();
            int valueTypeIndex = (int)BitsOperator.GetUInt16(dword, 0, 10);  //  10 bits.
            int? stateIndex = BitsOperator.GetUInt16(dword, 10, 10);  //  10 bits.
            // 1023 is the largest 10-bit value (all ones) and matches StateIndexForNoState, so it
            // means the value has no state list and is turned into null.
            if (stateIndex == 1023)
            {
                stateIndex = null;
            }
            int visibility = (int)BitsOperator.GetUInt16(dword, 20, 3);  //  3 bits.
            bool isLowAlarm = BitsOperator.GetBit(dword, 23);
            // The top 8 bits, 24..31, are passed on as the first description introduction byte.
            byte ff = (byte)BitsOperator.GetUInt16(dword, 24, 8);

            // No mask is passed for values in this format; the remaining attributes are forwarded
            // unchanged for the shared setter to apply.
            this.SetValueCommonAttributes(value, valueIndex,
              multiplierIndex,
              valueTypeIndex,
              ff, // firstDescriptionIntroduction
              visibility,
              isLowAlarm,
              showAnalogBar,
              numericNameIndex,
              unitNameIndex,
              false,
              null, //-> no mask
              false,
              null,
              stateIndex,
              binaryReader);
        }


        /// <summary>
        /// A parameter record is a dword, two words and two bytes, 10 bytes in all, read in this
        /// order. Format7 overrides it with the same size but a different bit split in the first
        /// dword.
        /// </summary>
        internal override void LoadParameterDescriptionFromStream(BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            ulong dword = binaryReader.ReadUInt32();
            int numericNameIndex = (int)BitsOperator.GetUInt16(dword, 0, 10);  //  10 bits.
            int unitNameIndex = (int)BitsOperator.GetUInt16(dword, 10, 10);   //  10 bits.
            // Bits 20 and 21 are the get-running and set-running flags in this layout; Format7
            // moves them to 19 and 20.
            bool isGetRunning = BitsOperator.GetBit(dword, 20);
            bool isSetRunning = BitsOperator.GetBit(dword, 21);
            int multiplierIndex = (int)BitsOperator.GetUInt16(dword, 22, 10);  //  10 bits.

            int limitNameIndex = binaryReader.ReadUInt16();
            int valueTypeIndex = binaryReader.ReadUInt16();

            // The first byte is passed on as a whole flags value; the second byte is split into
            // the bits below.
            byte flags = binaryReader.ReadByte();

            ulong currentByte = binaryReader.ReadByte();
            int visibility = (int)BitsOperator.GetUInt16(currentByte, 0, 3);   //  3 bits.
            bool isIWriteable = BitsOperator.GetBit(currentByte, 3);   //  1 bit.
            bool isGetRequestable = BitsOperator.GetBit(currentByte, 4);   //  1 bit.
            bool isHidden = BitsOperator.GetBit(currentByte, 5);   //  1 bit.
            bool isLongPressButton = BitsOperator.GetBit(currentByte, 6);   //  1 bit.
            bool isPdmEnabled = BitsOperator.GetBit(currentByte, 7);   //  1 bit.

            // Two-bit code: set-running gives 2 and get-requestable gives 1. Both set gives 3,
            // only get-requestable gives 1, neither gives 0.
            int getSetFlags = (isSetRunning ? 2 : 0) + (isGetRequestable ? 1 : 0);

            this.SetParameterCommonAttributes(binaryReader, parameter,
                multiplierIndex, flags, visibility,
                isIWriteable,
                numericNameIndex, unitNameIndex,
                isHidden, limitNameIndex,
                isLongPressButton,
                valueTypeIndex,
                false, 0, false, false,
                isPdmEnabled, isGetRunning, getSetFlags);
        }

        internal override void LoadCommandDescriptionFromStream(BinaryReader binaryReader, int cmdIndex, CommandDescription command)
        {
            // 2 bytes !!!!
            int numberOfCommand = binaryReader.ReadUInt16();
            // A command record is only this 2-byte number; the access level is not stored per
            // command and comes from the header value read earlier.
            command.Number = numberOfCommand;
            command.SetAccess(_cmdAccessLevel);
        }

        /// <summary>
        /// Reads one group item and binds it to a value or a parameter by index. It reads one word,
        /// plus one mask word when per-item masks are supported, so the flag decides the record
        /// size.
        /// </summary>
        GroupItemDescription LoadGroupItemDescriptionFromStream(BinaryReader binaryReader)
        {
            ushort word = binaryReader.ReadUInt16();
            // Bits 0..10 give an index of 0..2047; bits 11..13 are not read, bit 14 is the hidden
            // flag only when hiding is supported, and bit 15 picks the object kind.
            ushort comObjIndex = BitsOperator.GetUInt16(word, 0, 11);   //  0..10

            bool isHidden = false;
            if (this.ConfigurationTableLoadInfo.IsSupportedHidingItems)
            {
                isHidden = BitsOperator.GetBit(word, 14);    //  14
            }
            bool isParameter = BitsOperator.GetBit(word, 15);   //  15

            int mask = 0;
            if (this.ConfigurationTableLoadInfo.IsSupportedMaskForComObjectInGroup)
            {
                mask = binaryReader.ReadUInt16();
            }

            GroupItemDescription item = new GroupItemDescription()
            {
                Mask = mask,
                IsHidden = isHidden
            };

            // Bit 15 set means the index refers to the parameter list, clear means the value list;
            // each list has its own lookup delegate.
            GetRealComObjectDelegate findMethod = isParameter ? ConfigurationTableDelegates.FindParameterByIndexDelegate : ConfigurationTableDelegates.FindValueByIndexDelegate;

            item.SetComObject(findMethod, (int)comObjIndex);

            return item;
        }

    }

    #endregion


    #region ConfigurationTableLoaderILNT_FormatX

    /// <summary>
    /// Inherits from Format1, so it uses 40-byte language items and also reads history item
    /// descriptions as words.
    /// </summary>
    internal class ConfigurationTableLoaderILNTFormat0 : ConfigurationTableLoaderILNTFormat1
    {
        public ConfigurationTableLoaderILNTFormat0(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }

        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // Base first, so Format1's language item length is applied before the history
            // description flag is set.
            base.StaticInitConfigurationTableLoadInfo();

            _configurationTableLoadInfo.IsHistItemDescriptionWord = true;
        }
    }

    /// <summary>
    /// Differs from the base only in the language description item length, which drops from 44 to
    /// 40 bytes.
    /// </summary>
    internal class ConfigurationTableLoaderILNTFormat1 : ConfigurationTableLoaderILNT
    {
        public ConfigurationTableLoaderILNTFormat1(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }

        internal override void StaticInitConfigurationTableLoadInfo()
        {
            base.StaticInitConfigurationTableLoadInfo();

            _configurationTableLoadInfo.DescrLangItemLength = 40;
        }
    }

    /// <summary>
    /// Adds nothing to Format1 in this code, so it loads tables with the same layout.
    /// </summary>
    internal class ConfigurationTableLoaderILNTFormat2 : ConfigurationTableLoaderILNTFormat1
    {
        public ConfigurationTableLoaderILNTFormat2(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }
    }

    /// <summary>
    /// Adds nothing to Format2 in this code, so it loads tables with Format1's layout.
    /// </summary>
    internal class ConfigurationTableLoaderILNTFormat3 : ConfigurationTableLoaderILNTFormat2
    {
        public ConfigurationTableLoaderILNTFormat3(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }
    }

    /// <summary>
    /// Derives directly from the base loader, so it keeps 44-byte language items and adds bit
    /// prefix support.
    /// </summary>
    internal class ConfigurationTableLoaderILNTFormat4 : ConfigurationTableLoaderILNT
    {
        public ConfigurationTableLoaderILNTFormat4(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }

        internal override void StaticInitConfigurationTableLoadInfo()
        {
            base.StaticInitConfigurationTableLoadInfo();

            _configurationTableLoadInfo.IsSupportedBitPrefix = true;
            _configurationTableLoadInfo.NumPrefixBinValsOffset = 157;

            // Adds a fifth names category for prefix binary value names. Its count is a single
            // byte at header offset 156, just before NumPrefixBinValsOffset at 157.
            _configurationTableLoadInfo.ConfigurationNamesOffsetCollection.Add(new ConfigurationNamesOffsetDescription() {
                NamesCategory = NamesCategory.PrefixBinValNames,
                NumNamesIsInHeader = true,
                NumNamesIsByte = true,
                NumNamesOffset = 156,
                TabNamesOffset = 40,
                MaxNameLength = 4,
                ReplaceUnderscores = true,
                NameItemType = typeof(NameDescription)
            });
        }

    }

    internal class ConfigurationTableLoaderILNTFormat5 : ConfigurationTableLoaderILNTFormat4
    {
        public ConfigurationTableLoaderILNTFormat5(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }


        internal override void StaticInitConfigurationTableLoadInfo()
        {
            base.StaticInitConfigurationTableLoadInfo();

            // From this format on, group headers carry a mask word and each group item carries one
            // too, which makes both records 2 bytes longer.
            _configurationTableLoadInfo.IsSupportedMaskForComObjectInGroup = true;
            _configurationTableLoadInfo.IsSupportedMaskForGroup = true;
        }
    }

    internal class ConfigurationTableLoaderILNTFormat6 : ConfigurationTableLoaderILNTFormat5
    {
        /// <summary>
        /// Set by LoadNoInteliProMaskFlag; when true, the dynamic initialisation turns off both
        /// mask flags that Format5 switched on.
        /// </summary>
        bool _noInteliProMaskFlag;
        public ConfigurationTableLoaderILNTFormat6(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode) : base(delegates, loadingMode)
        {
        }


        /// <summary>
        /// Loads NO_INTELIVISION_MASK flag
        /// </summary>
        /// <param name="binaryReader"></param>
        protected override void LoadNoInteliProMaskFlag(BinaryReader binaryReader)
        {
            // Same header byte as the run-hours timestamp flag; this flag is bit 0 and the
            // run-hours flag is bit 1.
            binaryReader.BaseStream.Position = 161;
            byte b = binaryReader.ReadByte();
            _noInteliProMaskFlag = BitsOperator.GetBit(b, 0);
        }


        internal override void StaticInitConfigurationTableLoadInfo()
        {
            base.StaticInitConfigurationTableLoadInfo();

            // Enables the hidden bits in group headers (12 and 13) and in group items (bit 14).
            _configurationTableLoadInfo.IsSupportedHidingItems = true;

            _configurationTableLoadInfo.IsSupportedRunHoursTimeStampFlag = true;
            _configurationTableLoadInfo.RunHoursTimeStampFlagOffset = 161;
            _configurationTableLoadInfo.RunHoursTimeStampFlagBitIndex = 1;
        }

        /// <summary>
        /// Runs the base access-mode read first, then reads the flag at offset 161 and overrides
        /// the mask flags set statically by Format5.
        /// </summary>
        internal override void DynamicInitConfigurationTableLoadInfo(BinaryReader binaryReader)
        {
            base.DynamicInitConfigurationTableLoadInfo(binaryReader);

            LoadNoInteliProMaskFlag(binaryReader);

            // For example, if bit 0 at offset 161 is set, group headers are read as 6 bytes and
            // group items as 2 bytes. If it is clear, they stay 8 and 4 bytes.
            _configurationTableLoadInfo.IsSupportedMaskForComObjectInGroup = !_noInteliProMaskFlag;
            _configurationTableLoadInfo.IsSupportedMaskForGroup = !_noInteliProMaskFlag;
        }
    }

    internal class ConfigurationTableLoaderILNTFormat7 : ConfigurationTableLoaderILNTFormat6
    {
        public ConfigurationTableLoaderILNTFormat7(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }


        /// <summary>
        /// Same 10-byte parameter record as the base, but the first dword is split differently:
        /// bits 0..9 numeric name, 10..18 unit name (9 bits), 19 get-running, 20 set-running,
        /// 21..31 multiplier (11 bits).
        /// </summary>
        internal override void LoadParameterDescriptionFromStream(BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            ulong dword = binaryReader.ReadUInt32();
            int numericNameIndex = (int)BitsOperator.GetUInt16(dword, 0, 10);  //  10 bits.
            int unitNameIndex = (int)BitsOperator.GetUInt16(dword, 10, 9);   //  9 bits.
            bool isGetRunning = BitsOperator.GetBit(dword, 19);
            bool isSetRunning = BitsOperator.GetBit(dword, 20);
            // With 11 bits the multiplier index now ranges 0..2047 instead of 0..1023, while the
            // unit name index ranges only 0..511.
            int multiplierIndex = (int)BitsOperator.GetUInt16(dword, 21, 11);  //  11 bits.

            int limitNameIndex = binaryReader.ReadUInt16();
            int valueTypeIndex = binaryReader.ReadUInt16();

            byte flags = binaryReader.ReadByte();

            ulong currentByte = binaryReader.ReadByte();
            int visibility = (int)BitsOperator.GetUInt16(currentByte, 0, 3);   //  3 bits.
            bool isIWriteable = BitsOperator.GetBit(currentByte, 3);   //  1 bit.
            bool isGetRequestable = BitsOperator.GetBit(currentByte, 4);   //  1 bit.
            bool isHidden = BitsOperator.GetBit(currentByte, 5);   //  1 bit.
            bool isLongPressButton = BitsOperator.GetBit(currentByte, 6);   //  1 bit.
            bool isPdmEnabled = BitsOperator.GetBit(currentByte, 7);   //  1 bit.

            // Same two-bit code as the base: 2 for set-running plus 1 for get-requestable.
            int getSetFlags = (isSetRunning ? 2 : 0) + (isGetRequestable ? 1 : 0);

            this.SetParameterCommonAttributes(binaryReader, parameter,
                multiplierIndex, flags, visibility,
                isIWriteable,
                numericNameIndex, unitNameIndex,
                isHidden, limitNameIndex,
                isLongPressButton,
                valueTypeIndex,
                false, 0, false, false,
                isPdmEnabled, isGetRunning, getSetFlags);
        }
    }


    #endregion

}
