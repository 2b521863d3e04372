using FenteVo.Controller.Common;
using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;
using System;
using System.Collections.Generic;
using System.IO;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Used to load IL-3 configuration from stream.
    /// </summary>
    public class ConfigurationTableLoaderIL3
        : ConfigurationTableLoader
    {
        # region ----- Fields -----
        /// <summary>
        /// Header byte position where the per-category names entries start; GetNamesCategoryOffset
        /// adds a fixed delta per category, so the Units table field is at 503 + 3 = 506 and its
        /// count at 503 + 5 = 508.
        /// </summary>
        internal const int BaseNamesOffset = 503;

        /// <summary>
        /// Set by LoadAccessModeInfo from bit 0 of the byte at PasswordLevelsDisabledOffset (122);
        /// DynamicInitConfigurationTableLoadInfo turns true into ManualFixedAccess and false into
        /// PasswordLevels.
        /// </summary>
        private bool _disablePasswordLevels;

        /// <summary>
        /// Gets value indicating whether the 10-bit indexes to all items that have 10-bit index in the IL-3 binary format (values, parameter data and parameters of preceding elements in visibility parameters) - list from 0 to 7
        /// (see the <see cref="IL3BinaryConfigFormatDescription.IsIL3OrGreaterThan11012"/> for IL-3 version ranges), should be joined with one more bit and therefore extended to 11 bits - list from 8 to 11.
        /// It is actualy also test if the related items have nonextended indexes (IL-20 controllers).
        /// </summary>
        protected bool EnlargeValuesAndParametersDataIndexes;

        #endregion
        #region ----- Constructors -----

        /// <summary>
        /// Creates a new instance of the class the object.
        /// </summary>
        public ConfigurationTableLoaderIL3(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
            : base(delegates, loadingMode)
        {
        }

        /// <summary>
        /// Creates a new instance of the class the object.
        /// </summary>
        public ConfigurationTableLoaderIL3(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode,
            ConfigurationTableLoadInfo cfgTableLoadInfo, NameReferencesManager namesManager)
            : base(delegates, loadingMode, cfgTableLoadInfo, namesManager)
        {
        }

        #endregion
        #region ----- Static Initializers -----
        /// <summary>
        /// Creates a new instance of the class <see cref="ConfigurationTableLoadInfo"/>.
        /// </summary>
        public static ConfigurationTableLoadInfo CreateConfigurationTableLoadInfo(TerminalLoadingMode loadingMode)
        {
            // Note that this static intializer is called from the base class constructor
            // so all members are not necessarily initialized yet.

            ConfigurationTableLoadInfo loadInfo = new ConfigurationTableLoadInfo()
            {
                // Languages
                NumLanguagesOffset = 168,

                // General

                // Offset of application version
                ApplVersionOffset = 31,

                // Values
                NumValuesCatIOffset = 50,
                IsNumOfValuesByte = false,
                PerValuesCatIOffset = 78,
                IsSupportedOneTimeCategoryValues = true,

                // Parameters

                NumParametersCatPOffset = 98,
                SearchParametersOffset = 110,

                // History
                NumHistFieldsOffset = 152,
                IsNumHistFieldsByte = false,
                IsHistItemDescriptionWord = false,

                // Commands, diagnostics
                NumCommandsOffset = 140,
                NumDiagNamesOffset = 146,

                // Groups
                NumGroupsOffset = 134,
                IsNumOfGroupsByte = false,
                DescrGroupsItemOffset = 136,

                // Languages
                DescrLangOffset = 169,

                // Application screen templates

                NumScreenTemplatesOffset = 173,
                ScreenTemplatesTableOffset = 174,

                AreAllAddresses32Bit = true,

                StateIndexForNoState = 1023,
                SupportedAccessMode = AccessMode.PasswordLevels,
                ApplicationVersionType = ApplicationVersionType.MajorMinorPatchBuild,

                IsSupportedConfigurationCreator = true,
                ConfigurationCreatorOffset = 37,
                ConfigurationCreatorVersionType = ApplicationVersionType.MajorMinorPatchBuild,

                LangNameMaxLength = 0,
                DescrLangItemLength = 18, // 2 + 4 + 4 + 4 + 1 + 1 + 1 + 1
                DescrNamesItemOffset = 0,
                NameOffsetsIsInLangItem = false,
                NamesArrayOffsetsAreAbsolute = true,

                CategoryForParameterNames = NamesCategory.Parameters,
                CategoryForParameterLimitNames = NamesCategory.ParameterLimitNames,
                CategoryForGroupNames = NamesCategory.ItemGroupNames,
                CategoryForHistoryNames = NamesCategory.Parameters,

                PasswordLevelsDisabledOffset = 122,

                NumParAliasesOffset = 125,
                SearchParAliasesOffset = 126,
                DescrParAliasesOffset = 130,
                DescrParAliasesStructLength = 8,

                ParDefaultsOffset = 118,

                IsSupportedMaskForComObjectInGroup = true,
                IsSupportedMaskForGroup = true,

                IsSupportedHidingItems = true,

                IsSupportedBitPrefix = true,
                IsSupportedBitPrefixesFor32BitValue = true,
                NumPrefixBinValsOffset = 178,

                IsSupportedUnifiedNamesHeap = true,
                NamesHeapAccessVectorOffset = 6,
                NamesHeapContentsOffset = 10,

                IsSupportedMaskForBitNames = true,
                IsSupportedBitNamesVector = true,
                BitNamesVectorOffset = 94,

                NumItemsHiddenFunctions = 415, //(was 0x019F),
                HiddenFunctionsTableOffset = 417, //(was 0x01A1),
                VisibilityTableOffset = 421, //(was 0x01A5),
                EcuUnitCodeOffset = 343,
                EcuUnitIgnoreLampsOffset = 427, //(was 0x01AB),

                IsSupportedForceValue = true,
                NumForceValuesOffset = 183,
                SearchForceValuesOffset = 184,
                DescrForceValuesStructLength = 2,

                // The default time stamp type that we should use for converting between interval based and date time based timestamps
                // (used by loader, writer, and editor).
                IsSupportedRunHoursTimeStampFlag = false,
                IsRunHoursTimeStampFlagDeterminedByTimeComObject = false, // Not determined by the time, determined by its presence in the configuration
                DefaultTimeStampType = TimeStampType.GpsDateTimeTenths,

                // IL-3 and greater only:
                ComObjectFormatSwitchesOffset = 162,
                GlobalFormatSwitchSettingsOffset = 167,

                ConfigurationNamesOffsetCollection = new List<ConfigurationNamesOffsetDescription>()
                {
                  CreateNamesOffsetDescription(NamesCategory.Values, true),
                  CreateNamesOffsetDescription(NamesCategory.Units, false),
                  CreateNamesOffsetDescription(NamesCategory.ParameterLimitNames, true),
                  CreateNamesOffsetDescription(NamesCategory.ItemGroupNames, true),
                  CreateNamesOffsetDescription(NamesCategory.History, true),
                  CreateNamesOffsetDescription(NamesCategory.ScreenNames, false),
                  CreateNamesOffsetDescription(NamesCategory.CommandNames, true),
                  CreateNamesOffsetDescription(NamesCategory.Diags, false),
                  CreateNamesOffsetDescription(NamesCategory.DiagsKeyCodesNames, false),
                  CreateNamesOffsetDescription(NamesCategory.BitNames, true),
                  CreateNamesOffsetDescription(NamesCategory.Parameters, false),
                  CreateNamesOffsetDescription(NamesCategory.CommObjSubPrefixNames, false),
                }
            };

            // The twelve categories above are described in every loading mode; a configuration
            // loaded from a file also gets these sixteen, whose header entries lie between 503 +
            // 31 and 503 + 87. The boolean passed for each must match the header layout:
            // categories marked true use a one-byte count (3-byte entry), the others a two-byte
            // count (4-byte entry).
            if (loadingMode == TerminalLoadingMode.ConfigurationInFile)
            {
                loadInfo.ConfigurationNamesOffsetCollection.AddRange(new ConfigurationNamesOffsetDescription[]
                {
                  CreateNamesOffsetDescription(NamesCategory.Bl_bgValueNames, true),
                  CreateNamesOffsetDescription(NamesCategory.Bb_bgValueNames, true),
                  CreateNamesOffsetDescription(NamesCategory.Bd_bgValueNames, true),
                  CreateNamesOffsetDescription(NamesCategory.Be_bgValueNames, true),
                  CreateNamesOffsetDescription(NamesCategory.Bc_bgValueNames, true),

                  CreateNamesOffsetDescription(NamesCategory.BaseVmParameterNames, false),
                  CreateNamesOffsetDescription(NamesCategory.BaseVmBitNames, false),
                  CreateNamesOffsetDescription(NamesCategory.BaseScrewsBitNames, false),

                  CreateNamesOffsetDescription(NamesCategory.Languages, true),
                  CreateNamesOffsetDescription(NamesCategory.LogBinDescrNames, true),
                  CreateNamesOffsetDescription(NamesCategory.ConstBinDescrNames, true),
                  CreateNamesOffsetDescription(NamesCategory.BaseVmValueNames, true),

                  CreateNamesOffsetDescription(NamesCategory.Dimensions, false),
                  CreateNamesOffsetDescription(NamesCategory.Bk_bgValueNames, false),
                  CreateNamesOffsetDescription(NamesCategory.BaseVmParameterUnitNames, false),
                  CreateNamesOffsetDescription(NamesCategory.Bx_bgValueNames, false),
                });
            }

            // The returned object is shared by reference; DynamicInitConfigurationTableLoadInfo
            // later changes SupportedAccessMode and IsNamesHeapAccessVectorItemWord on it.
            return loadInfo;
        }

        /// <summary>
        /// Loads the processed configuration languages from stream.
        /// </summary>
        public override LanguageDescriptionCollection LoadLanguagesFromStream(BinaryReader binaryReader)
        {
            // The language count is a single byte at offset 168, so at most 255 languages are
            // read.
            binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.NumLanguagesOffset;
            var numOfLanguages = binaryReader.ReadByte();

            // Offset 169 holds a 32-bit absolute position of the language descriptor table,
            // directly after the one-byte count.
            binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.DescrLangOffset;
            var descrLanguageOffset = binaryReader.ReadUInt32();

            // The collection is bound to _loadedConfiguration as it stands at this point; that
            // field is assigned in DynamicInitConfigurationTableLoadInfo.
            var result = new LanguageDescriptionCollection(_loadedConfiguration);
            for (var langIndex = 0; langIndex < numOfLanguages; langIndex++)
            {
                // Seeking per record keeps each language aligned to the 18-byte stride even though
                // only 17 bytes are read; for example language 2 starts at descrLanguageOffset +
                // 36.
                binaryReader.BaseStream.Position = descrLanguageOffset + ConfigurationTableLoadInfo.DescrLangItemLength * langIndex;
                var language = new LanguageDescription();
                // Widening to ulong lets the bit-field helpers slice it; bits 0-11 are the name
                // index, bits 12 and 13 are flags, and bits 14-15 are not read.
                ulong configuration = binaryReader.ReadUInt16();
                // This 12-bit index (0-4095) is resolved to a name later, in
                // LoadAllNamesFromStream, once all names are loaded.
                language.LanguageNameIndex = configuration.GetUInt16(0, 12);
                // A set bit 12 means Local date/time settings and a clear bit means Universe.
                language.DateTimeFormat = configuration.GetBit(12) ? LocalSettings.Local : LocalSettings.Universe;
                // A set bit 13 means left-to-right text and a clear bit means right-to-left.
                language.TextFlowDirection = configuration.GetBit(13) ? TextFlowDirection.LeftToRight : TextFlowDirection.RightToLeft;
                language.Identification = binaryReader.ReadUInt32();
                // IL-3 has no code page in the descriptor, so it is left null; the code points and
                // names prototype fields are skipped below without being decoded.
                language.CodePage = null;
                // Skipping these two 4-byte fields brings the reader to the three single-byte
                // fields at relative offset 14.
                binaryReader.Position += 4; // CodePoints
                binaryReader.Position += 4; // NamesPrototypeString
                language.ScreenTemplateIndex = binaryReader.ReadByte();
                language.ScreenTemplatesCount = binaryReader.ReadByte();
                language.TypefaceIndex = binaryReader.ReadByte();

                // Languages keep their stream order, so a language's position in the collection
                // equals its descriptor index.
                result.Add(language);
            }
            // The reader is left after the last descriptor read; this method does not restore the
            // caller's position.
            return result;
        }

        /// <summary>
        /// Loads the processed configuration com object format switches from stream.
        /// </summary>
        public override ComObjectFormatSwitchDescriptionCollection LoadComObjectFormatSwitchesFromStream(BinaryReader binaryReader)
        {
            // The caller's position is saved and restored in finally, so a caller reading records
            // in sequence can continue even if decoding throws.
            var origPosition = binaryReader.BaseStream.Position;
            try
            {

                var result = new ComObjectFormatSwitchDescriptionCollection(_loadedConfiguration);
                // At offset 162 there is a one-byte count followed by a 32-bit pointer at 163,
                // ending at 167, where the global switch settings byte begins.
                binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.ComObjectFormatSwitchesOffset;
                var numOfSwitches = binaryReader.ReadByte();
                var switchesOffset = binaryReader.ReadUInt32();
                // The pointer is absolute, so the switch table is read from that position as
                // consecutive 4-byte entries.
                binaryReader.BaseStream.Position = switchesOffset;
                for (var i = 0; i < numOfSwitches; i++)
                {
                    // Bits 0-5 hold the conversion function, 8-10 and 11-13 the two decimal-place
                    // counts, 14-19 and 20-25 the two dimension name indexes; bits 6-7 and 26-31
                    // are not read. For example, the raw value 0x203 gives conversion function 3,
                    // two decimal places and zeros elsewhere.
                    ulong formatSwitch = binaryReader.ReadUInt32();
                    var conversionFunction = formatSwitch.GetUInt16(0, 6);
                    var decimalPlaces = formatSwitch.GetUInt16(8, 3);
                    var decimalPlacesAlternative = formatSwitch.GetUInt16(11, 3);
                    var dimension = formatSwitch.GetUInt16(14, 6);
                    var dimensionAlternative = formatSwitch.GetUInt16(20, 6);
                    // Both dimensions become references into the Units names category instead of
                    // raw indexes, so they follow whichever language is active.
                    var formatSwitchDescr = new ComObjectFormatSwitchDescription()
                    {
                        ConversionFunction = (ConversionFunctionType)conversionFunction,
                        DecimalPlaces = decimalPlaces,
                        DecimalPlacesAlternative = decimalPlacesAlternative,
                        Dimension = InternalGetNameReference(NamesCategory.Units, dimension),
                        DimensionAlternative = InternalGetNameReference(NamesCategory.Units, dimensionAlternative)
                    };
                    // The collection order matches the stream order, which is what lets
                    // GetComObjectFormatSwitchDescription look up a switch by the 4-bit index
                    // stored in values and parameters.
                    result.Add(formatSwitchDescr);
                }
                return result;
            }
            finally
            {
                binaryReader.BaseStream.Position = origPosition;
            }
        }

        /// <summary>
        /// Loads the processed configuration conversion switch settings from stream.
        /// </summary>
        public override IConversionSwitchSettings LoadConversionSwitchSettingsFromStream(BinaryReader binaryReader)
        {
            // The position is restored in finally, as for the format switches, so the caller's
            // reader stays where it was.
            var origPosition = binaryReader.BaseStream.Position;
            try
            {
                var conversionSwitchSettings = new ConversionSwitchSettings();
                binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.GlobalFormatSwitchSettingsOffset;
                // Only the single byte at offset 167 is read: bit 0 is the current value of the
                // SI-to-US group and bit 1 that of the power-format group, each 0 or 1.
                ulong settings = binaryReader.ReadByte();
                conversionSwitchSettings.SetConversionGroupCurrentValue(ConversionGroupType.SItoUS, settings.GetByte(0, 1));
                conversionSwitchSettings.SetConversionGroupCurrentValue(ConversionGroupType.PowerFormat, settings.GetByte(1, 1));
                return conversionSwitchSettings;
            }
            finally
            {
                binaryReader.BaseStream.Position = origPosition;
            }
        }

        /// <summary>
        /// Loads group description from stream.
        /// </summary>
        public override void LoadGroupDescriptionFromStream(BinaryReader binaryReader, GroupDescription group, int groupIndex, ConfigurationTableTerminal configuration)
        {
            // A group record is 11 bytes (five 16-bit words and one flags byte) read from the
            // current position, so the caller must place the reader on the record. In this first
            // word bits 0-7 are the contents identification, 8-12 the sub-group count (up to 31)
            // and bit 13 the internal invisibility flag.
            ulong enabledByConditionAndContentsIdentification = binaryReader.ReadUInt16();
            var contentsIdentification = enabledByConditionAndContentsIdentification.GetUInt16(0, 8);
            var numOfSubGroups = enabledByConditionAndContentsIdentification.GetUInt16(8, 5);
            var isInvisibleInternal = enabledByConditionAndContentsIdentification.GetBit(13);

            // Bits 0-8 are a value-condition index (0-511) and bits 9-15 the item count (up to
            // 127).
            ulong hiddenByValueConditionAndNumOfItems = binaryReader.ReadUInt16();
            var valueConditionIndex = hiddenByValueConditionAndNumOfItems.GetUInt16(0, 9);
            // The proxy keeps the configuration and the index together instead of resolving the
            // condition while the group is being read.
            var valueConditionDescrProxy = new ConditionDescriptionProxy(configuration, valueConditionIndex);

            var numOfItems = hiddenByValueConditionAndNumOfItems.GetUInt16(9, 7);

            // Bits 0-8 are the setpoint-condition index, bits 9-14 a 6-bit name index (0-63) and
            // bit 15 the fast-access flag.
            ulong hiddenBySetpointConditionAndNameIndex = binaryReader.ReadUInt16();
            var setpointConditionIndex = hiddenBySetpointConditionAndNameIndex.GetUInt16(0, 9);
            var setpointConditionDescrProxy = new ConditionDescriptionProxy(configuration, setpointConditionIndex);

            int nameDescriptionIndex = hiddenBySetpointConditionAndNameIndex.GetUInt16(9, 6);
            var isFastAccess = hiddenBySetpointConditionAndNameIndex.GetBit(15);

            // Both offsets are 16-bit and relative to GroupTableBaseOffset, so the item and
            // sub-group sections are found by adding them to that base.
            var firstGroupItemDescriptionOffset = binaryReader.ReadUInt16();
            var firstSubGroupDescriptionOffset = binaryReader.ReadUInt16();

            // Only bits 0 and 1 of the flags byte are used: bit 0 marks a sealed group and bit 1
            // external invisibility.
            ulong groupFlags = binaryReader.ReadByte();
            var isSealedGroup = groupFlags.GetBit(0);
            var isInvisibleExternal = groupFlags.GetBit(1);

            // The group name category comes from the load info, which is ItemGroupNames for IL-3.
            var groupNameDescription = InternalGetNameReference(ConfigurationTableLoadInfo.CategoryForGroupNames, nameDescriptionIndex);

            // The mask is cleared for the group and for each item below; visibility is carried by
            // the hidden-by conditions set next.
            group.Mask = 0;
            group.IsInvisibleExternal = isInvisibleExternal;
            group.ContentsIdentification = contentsIdentification;
            group.NameDescription = groupNameDescription;
            group.IsSealedGroup = isSealedGroup;
            group.SetHiddenByType(CommunicationObjectType.Setpoint, setpointConditionDescrProxy);
            group.SetHiddenByType(CommunicationObjectType.Value, valueConditionDescrProxy);
            group.IsFastAccess = isFastAccess;
            group.IsInvisibleInternal = isInvisibleInternal;

            // The position after the 11-byte record is saved so the caller resumes at the next
            // group record once both sections have been read.
            var origPosition = binaryReader.BaseStream.Position;
            // The group item index section
            binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.GroupTableBaseOffset + firstGroupItemDescriptionOffset;
            // Each group item takes 4 bytes: a word with the type and object index, then a word
            // with the hide-condition index.
            for (var i = 0; i < numOfItems; i++)
            {
                ulong itemDesrc = binaryReader.ReadUInt16();
                //itemType: 0 for value, 1 for setpoint, 2 for constant
                byte itemType = itemDesrc.GetByte(0, 2);

                // When extended items are not supported, types 2 and 3 stop the load with
                // InvalidDataException instead of being skipped, so a malformed table aborts the
                // whole group.
                if (!ConfigurationTableLoadInfo.IsSupportedExtendedGroupItems && itemType > 1) // CommunicationObjectType.Setpoint = 1
                {
                    throw new InvalidDataException("Attempt to add a configuration parameter to a regular communication objects group table.");
                }

                // Bits 2-12 give an 11-bit object index (0-2047).
                var itemIndex = itemDesrc.GetUInt16(2, 11);
                ulong condHideIdx = binaryReader.ReadUInt16();
                var itemDescription = new GroupItemDescription();

                // Only the low 11 bits of the second word are used as the hide-condition index;
                // the upper 5 bits are not read.
                int condHideIndex = condHideIdx.GetUInt16(0, 11);
                itemDescription.SetCondition(_loadedConfiguration, condHideIndex);
                // The type value picks the lookup delegate via its CommunicationObjectType cast,
                // so the same index means a value, a setpoint or a constant depending on the type.
                itemDescription.SetComObject(ConfigurationTableDelegates.GetFindComObjectByIndexDelegate((CommunicationObjectType)itemType), itemIndex);
                itemDescription.Mask = 0;
                group.Add(itemDescription);
            }

            // The group sub item index section
            binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.GroupTableBaseOffset + firstSubGroupDescriptionOffset;
            // Each sub-group is one 32-bit word: bits 0-11 name index, 12-18 first item, 19-25
            // item count, 26 name-present flag, 27-31 contents identification.
            for (var i = 0; i < numOfSubGroups; i++)
            {
                ulong subGroupItemData = binaryReader.ReadUInt32();
                nameDescriptionIndex = subGroupItemData.GetUInt16(0, 12);
                var firstSubItemIndex = subGroupItemData.GetUInt16(12, 7);
                var numOfSubItems = subGroupItemData.GetUInt16(19, 7);
                var namePresent = subGroupItemData.GetBit(26);
                var subContentsIdentification = subGroupItemData.GetUInt16(27, 5);

                // Without bit 26 the sub-group gets a null name; with it, the 12-bit index is
                // resolved in the Parameters category.
                var subGroupDescription = new SubGroupDescription(_loadedConfiguration)
                {
                    SubGroupContentsIdentification = subContentsIdentification,
                    NameDescription = (namePresent ? InternalGetNameReference(NamesCategory.Parameters, nameDescriptionIndex) : null)
                };
                // Sub-groups refer to the items already added by the loop above, so the item
                // section must be read first; for example first item 3 with count 4 adds group[3]
                // to group[6].
                for (var j = firstSubItemIndex; j < firstSubItemIndex + numOfSubItems; j++)
                {
                    subGroupDescription.Add(group[j]);
                }
                // A sub-group holds references to the group's own items rather than copies of
                // them.
                group.AddSubGroup(subGroupDescription);
            }

            // Retore original binary reader position.
            binaryReader.BaseStream.Position = origPosition;
        }

        /// <summary>
        /// Loads all names used in all languages (not loaded yet) from stream.
        /// </summary>
        protected override IAllNamesCategories LoadAllNamesFromStream(BinaryReader binaryReader, LanguageDescriptionCollection languages)
        {
            // The base class loads every names category first, so the name indexes kept on each
            // language can be resolved afterwards; the languages must already have been loaded by
            // LoadLanguagesFromStream.
            var loadedConfiguration = base.LoadAllNamesFromStream(binaryReader, languages);

            foreach (var language in languages)
            {
                // The 12-bit LanguageNameIndex read from the language descriptor is resolved in
                // the Parameters names category.
                language.NameDescription = InternalGetNameReference(NamesCategory.Parameters, language.LanguageNameIndex);
            }

            return loadedConfiguration;
        }

        /// <summary>
        /// Reads the byte at offset 122 and keeps only bit 0; the reader is left after that byte
        /// and is not restored.
        /// </summary>
        protected virtual void LoadAccessModeInfo(BinaryReader binaryReader)
        {
            binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.PasswordLevelsDisabledOffset;
            ulong passwordLevelsDisabled = binaryReader.ReadByte();
            _disablePasswordLevels = passwordLevelsDisabled.GetBit(0);
        }

        /// <summary>
        /// Every IL-3 names category has its count stored in the header, so both the count position
        /// and the table position come from GetNamesCategoryOffset; a category without a defined
        /// offset throws InvalidOperationException while the load info is being built.
        /// </summary>
        internal static ConfigurationNamesOffsetDescription CreateNamesOffsetDescription(NamesCategory category, bool numNamesIsByte)
        {
            return new ConfigurationNamesOffsetDescription()
            {
                NamesCategory = category,
                NumNamesIsInHeader = true,
                NumNamesIsByte = numNamesIsByte,
                NumNamesOffset = GetNamesCategoryOffset(category, BaseNamesOffset, true),
                TabNamesOffset = GetNamesCategoryOffset(category, BaseNamesOffset, false),
                MaxNameLength = 0,
                ReplaceUnderscores = false,
                NameItemType = typeof(NameDescription)
            };
        }
        #endregion
        #region ----- Methods -----

        /// <summary>
        /// This replaces the whole load info with a new one for the current loading mode, so any
        /// dynamic adjustments have to be made afterwards.
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            _configurationTableLoadInfo = CreateConfigurationTableLoadInfo(_loadingMode);
        }

        /// <summary>
        /// A history item is one 32-bit word: bits 0-9 group index, bit 10 not read, 11-19 name
        /// index, 20-31 resource index. The values are handed to CommonSetHistItem on the loader
        /// passed in, not on this instance.
        /// </summary>
        internal override void LoadHistoryItemDescriptionFromStream(ConfigurationTableLoader loader, BinaryReader binaryReader,
            ConfigurationTableLoadInfo configurationOffsets, int histIndex, HistoryDescriptionItem histItem)
        {
            ulong data = binaryReader.ReadUInt32();
            var grupIndex = data.GetUInt16(0, 10);
            var nameIndex = data.GetUInt16(11, 9);
            var resourceIndex = data.GetUInt16(20, 12);

            loader.CommonSetHistItem(histItem, grupIndex, nameIndex, resourceIndex);
        }

        /// <summary>
        /// The reader position is restored in finally, so loading visibility does not disturb the
        /// caller's sequential read.
        /// </summary>
        internal override VisibilityDescriptionCollection LoadVisibilityDescriptionFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            var origPosition = binaryReader.BaseStream.Position;
            var visibilityDescriptions = new VisibilityDescriptionCollection(loadedConfiguration);

            try
            {
                // At offset 421 there is a 32-bit table pointer followed by a 16-bit count at 425,
                // which ends at 427, where the ECU ignore-lamps field starts.
                binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.VisibilityTableOffset;
                var visibilityTableOffset = binaryReader.ReadUInt32();
                var visibilityTableCount = binaryReader.ReadUInt16();

                var visibilityTableIndex = 0;
                // Tables are read one after another from this pointer; each call to
                // LoadVisibilityTableFromStream consumes one 46-byte table header.
                binaryReader.BaseStream.Position = visibilityTableOffset;

                // The nested loaders restore the position after visiting their data, so table k's
                // header starts at visibilityTableOffset + 46 * k; for example table 2 starts 92
                // bytes in.
                for (; visibilityTableIndex < visibilityTableCount; visibilityTableIndex++)
                {
                    visibilityDescriptions.Add(LoadVisibilityTableFromStream(binaryReader, loadedConfiguration));
                }
            }
            finally
            {
                binaryReader.BaseStream.Position = origPosition;
            }
            return visibilityDescriptions;
        }

        /// <summary>
        /// This must run after StaticInitConfigurationTableLoadInfo, because it changes the load
        /// info in place and would otherwise be overwritten.
        /// </summary>
        internal override void DynamicInitConfigurationTableLoadInfo(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            // LoadAccessModeInfo moves the reader to offset 122 and does not move it back, so
            // callers must set the position again after this call.
            LoadAccessModeInfo(binaryReader);
            _configurationTableLoadInfo.SupportedAccessMode = _disablePasswordLevels ? AccessMode.ManualFixedAccess : AccessMode.PasswordLevels;
            // For terminal configuration formats 3 and below, entries in the names heap access
            // vector are 16-bit words; higher formats use the other width.
            _configurationTableLoadInfo.IsNamesHeapAccessVectorItemWord = loadedConfiguration.ConfigurationVersion.ConfigFormatTerminal <= 3;
            // Storing the configuration here is what later collections and
            // GetComObjectFormatSwitchDescription depend on; before this call _loadedConfiguration
            // is whatever the base class set.
            _loadedConfiguration = loadedConfiguration;
        }
        /// <summary>
        /// Returns null when no configuration is recorded yet or its format switches have not been
        /// loaded, so callers can attach conversion info before the switch table exists.
        /// </summary>
        internal ComObjectFormatSwitchDescription GetComObjectFormatSwitchDescription(int index)
        {
            if (_loadedConfiguration != null)
            {
                if (_loadedConfiguration.ComObjectFormatSwitchesDescription != null)
                {
                    return _loadedConfiguration.ComObjectFormatSwitchesDescription[index];
                }
            }
            return null;
        }

        /// <summary>
        /// A value record is 13 bytes: two 32-bit words, a change-indication byte and two 16-bit
        /// limits. In the first word bits 0-11 are the name, 12-17 resource, 18-20 dimension, 21
        /// triple state, 23 bit flag, 24 no auto instrumentation, 25-28 switch index and 29-31
        /// switch type; bit 22 is not read.
        /// </summary>
        internal override void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, BinaryReader binaryReader)
        {
            ulong config = binaryReader.ReadUInt32();
            int nameIndex = config.GetUInt16(0, 12);
            int resourceIndex = config.GetUInt16(12, 6);
            int dim = config.GetUInt16(18, 3);
            bool hasTripleState = config.GetBit(21);
            bool isBit = config.GetBit(23);
            bool isNoAutoInstrumentation = config.GetBit(24);
            int switchIndex = config.GetUInt16(25, 4);
            int switchType = config.GetUInt16(29, 3);
            // In the second word bit 0 is the hexadecimal flag, bits 1-10 the upper state index,
            // 11-20 the decimal places index and the rest the data index.
            config = binaryReader.ReadUInt32();
            bool isHexadecimal = config.GetBit(0);

            // A 10-bit all-ones field (1023) equals the load info's StateIndexForNoState and is
            // turned into null, meaning the value has no upper state.
            var upperStateIndex = new int?(config.GetUInt16(1, 10)); // Upper state index
            if (upperStateIndex == 1023) // (1 << 10) - 1
                upperStateIndex = null;

            int decimalPlacesIndex = config.GetUInt16(11, 10); // Decimal point index
            // With the enlarged flag set, the data index takes bits 21-31 (11 bits, up to 2047);
            // otherwise it takes bits 21-30 (10 bits, up to 1023).
            int decimalPlacesDataIndex = EnlargeValuesAndParametersDataIndexes ? 1 : 0;
            int dataIndex = config.GetUInt16(21, 10 + decimalPlacesDataIndex); // Data index

            // These three reads complete the 13-byte record, leaving the reader at the start of
            // the next value.
            byte changeIndicationIndex = binaryReader.ReadByte();
            int limitMin = binaryReader.ReadUInt16();
            int limitMax = binaryReader.ReadUInt16();

            this.SetValueCommonAttributes(value, valueIndex, dataIndex, decimalPlacesIndex, changeIndicationIndex,
                (byte)dim, hasTripleState, false, nameIndex, resourceIndex, isBit, limitMin, isNoAutoInstrumentation, limitMax, upperStateIndex, binaryReader);

            // A switch index of 15 (all four bits set) means no conversion; indexes 0-14 attach
            // the switch type, the hexadecimal bit as a 0 or 1 argument, and the matching switch
            // description, which may be null.
            if (IsValidSwitchIndex(switchIndex))
                value.SetConversionInfo((ConversionGroupType)switchType, switchIndex, isHexadecimal ? 1 : 0, GetComObjectFormatSwitchDescription(switchIndex));
        }

        /// <summary>
        /// A parameter record is 14 bytes: a 32-bit word, two bytes, another 32-bit word and two
        /// 16-bit state indexes. In the first word bits 0-11 are the name, 12-17 resource, 18-21
        /// conversion switch index, 22 and 23 flags, and 24-31 the access level.
        /// </summary>
        internal override void LoadParameterDescriptionFromStream(BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            ulong config = binaryReader.ReadUInt32();
            int nameIndex = config.GetUInt16(0, 12);
            int resourceIndex = config.GetUInt16(12, 6);
            int conversionSwitchIndex = config.GetUInt16(18, 4);
            bool setToDefaultSetpointLowIsError = config.GetBit(22);
            bool canBeRemovedFromConfiguration = config.GetBit(23);
            int accessLevel = config.GetUInt16(24, 8);
            // The first byte holds the conversion group in bits 0-2, the alternative-conversion
            // flag in bit 3, a 3-bit field in bits 4-6 and the user-level-present flag in bit 7.
            config = binaryReader.ReadByte();
            int conversionGroup = config.GetUInt16(0, 3);
            bool isAlternativeConversion = config.GetBit(3);
            int param2 = config.GetUInt16(4, 3);
            bool isUserLevelPresent = config.GetBit(7);
            byte userLevelRead = binaryReader.ReadByte();
            // In the second word bits 0-2 and 9-12 are flags and 3-8 a 6-bit build number; the
            // decimal places index starts at bit 13.
            config = binaryReader.ReadUInt32();
            bool expandLimits = config.GetBit(0);
            bool noHistoryLog = config.GetBit(1);
            bool notForSimulator = config.GetBit(2);
            int newBuildNumber = config.GetUInt16(3, 6);
            bool showSign = config.GetBit(9);
            bool limitIsVisible = config.GetBit(10);
            bool isForceEnabled = config.GetBit(11);
            bool isPeriphPar = config.GetBit(12);
            // The enlarged flag widens the decimal places index from 11 bits (13-23) to 12 bits
            // (13-24) and shifts the next two flags up one bit; for example the substituted flag
            // moves from bit 24 to bit 25 and the advanced flag from 25 to 26.
            int decimalPlacesDataIndex = EnlargeValuesAndParametersDataIndexes ? 1 : 0;
            int decimalPlacesIndex = config.GetUInt16(13, 11 + decimalPlacesDataIndex);
            bool hasSubstitutedParInfo = config.GetBit(24 + decimalPlacesDataIndex);
            bool isAdvanced = config.GetBit(25 + decimalPlacesDataIndex);

            // Unlike values, both state indexes are full 16-bit words, and no sentinel is turned
            // into null here.
            var upperStateIndex = binaryReader.ReadUInt16(); // Upper state index
            var lowerStateIndex = binaryReader.ReadUInt16(); // Lower state index


            this.SetParameterCommonAttributes(binaryReader,
                                         parameter, decimalPlacesIndex,
                                         userLevelRead, param2, isUserLevelPresent,
                                         nameIndex,
                                         resourceIndex,
                                         noHistoryLog,
                                         upperStateIndex,
                                         notForSimulator,
                                         lowerStateIndex,
                                         showSign,
                                         newBuildNumber,
                                         limitIsVisible,
                                         expandLimits,
                                         canBeRemovedFromConfiguration,
                                         setToDefaultSetpointLowIsError,
                                         accessLevel);

            // As for values, a switch index of 15 means no conversion; otherwise the group, the 0
            // or 1 alternative flag and the switch description are attached.
            if (IsValidSwitchIndex(conversionSwitchIndex))
                parameter.SetConversionInfo((ConversionGroupType)conversionGroup, conversionSwitchIndex, 
                                            isAlternativeConversion ? 1 : 0, GetComObjectFormatSwitchDescription(conversionSwitchIndex));

            // The access level is set again here with a second argument of 0, after the common
            // attributes call has already received it.
            parameter.SetAccess(accessLevel, 0);
            parameter.IsAdvanced = isAdvanced;

            // Only parameters flagged as substituted trigger the alias table search, which reads
            // other parts of the stream and then restores the position.
            if (hasSubstitutedParInfo)
            {
                SetSubstitutedParameterInfo(binaryReader, parameter);
            }

            // The default value is sliced using the parameter's DataIndex and DataLength as they
            // stand after the calls above, so it has to stay after them.
            SetParameterDefaultValue(binaryReader, parameter);
            SetParameterIL3SpecificAttributes(parameter, expandLimits, isAdvanced, isForceEnabled, isPeriphPar);
        }

        /// <summary>
        /// Finds this parameter's alias entry and, if one exists, attaches its substitution type
        /// and up to four source parameters; the reader position is restored in finally, including
        /// on the early return inside the loop.
        /// </summary>
        internal void SetSubstitutedParameterInfo(BinaryReader binaryReader, ParameterDescription parameter)
        {
            var origPosition = binaryReader.BaseStream.Position;
            try
            {
                // At offset 125 there is a one-byte alias count, at 126 a 32-bit pointer to the
                // search table of 16-bit parameter numbers, and at 130 a pointer to the 8-byte
                // descriptors.
                binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.NumParAliasesOffset;
                int numSubstitutedParAliases = binaryReader.ReadByte();

                binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.SearchParAliasesOffset;
                long searchIndexOffset = binaryReader.ReadUInt32();
                binaryReader.BaseStream.Position = searchIndexOffset;
                // The search is linear and stops at the first matching number; the position k of
                // the match selects descriptor k.
                for (int substitutedParAliasIndex = 0; substitutedParAliasIndex < numSubstitutedParAliases; substitutedParAliasIndex++)
                {
                    int parNumber = binaryReader.ReadUInt16();
                    if (parameter.Number == parNumber)
                    {
                        var sources = new ParameterDescriptionProxyCollection();
                        // Read from the pair of DWARDs
                        binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.DescrParAliasesOffset;
                        long substitutedParAliasesDescrTableOffset = binaryReader.ReadUInt32();
                        // Descriptor k starts at the table pointer plus 8 * k, so a match at k = 3
                        // reads from 24 bytes into the table.
                        binaryReader.BaseStream.Position = substitutedParAliasesDescrTableOffset +
                                                           substitutedParAliasIndex * ConfigurationTableLoadInfo.DescrParAliasesStructLength;
                        ulong alias0 = binaryReader.ReadUInt32();
                        // Read source number of 8 byte alias descriptor
                        int type = alias0.GetUInt16(30, 2);
                        // Sources are 11-bit indexes packed two per word (bits 0-10 and 11-21);
                        // the chain stops at the first index equal to 2047.
                        int srcParIndex0 = alias0.GetUInt16(0, 11);
                        if (IsValidSubstitutedParameterSourceIndex(srcParIndex0))
                        {
                            sources.Add(new ParameterDescriptionProxy(ConfigurationTableDelegates.FindParameterByIndexDelegate, srcParIndex0));
                            int srcParIndex1 = alias0.GetUInt16(11, 11);
                            if (IsValidSubstitutedParameterSourceIndex(srcParIndex1))
                            {
                                sources.Add(new ParameterDescriptionProxy(ConfigurationTableDelegates.FindParameterByIndexDelegate, srcParIndex1));
                                 // Read source number of 16 byte alias descriptor
                                ulong alias1 = binaryReader.ReadUInt32();
                                int srcParIndex2 = alias1.GetUInt16(0, 11);
                                if (IsValidSubstitutedParameterSourceIndex(srcParIndex2))
                                {
                                    sources.Add(new ParameterDescriptionProxy(ConfigurationTableDelegates.FindParameterByIndexDelegate, srcParIndex2));
                                    int srcParIndex3 = alias1.GetUInt16(11, 11);
                                    if (IsValidSubstitutedParameterSourceIndex(srcParIndex3))
                                    {
                                        sources.Add(new ParameterDescriptionProxy(ConfigurationTableDelegates.FindParameterByIndexDelegate, srcParIndex3));
                                    }
                                }
                            }
                        }
                        // The type and the collected sources, possibly empty, are applied once,
                        // and the search ends because only one alias entry is used per parameter.
                        parameter.SetSubstituted(type, sources);
                        return;
                    }
                }
                // If no alias entry has this parameter's number, the parameter is left unchanged.
                return;
            }
            finally
            {
                binaryReader.BaseStream.Position = origPosition;
            }
        }

        /// <summary>
        /// Copies the parameter's default bytes from the defaults list, leaving the reader where
        /// the caller had it.
        /// </summary>
        internal void SetParameterDefaultValue(BinaryReader binaryReader, ParameterDescription parameter)
        {
            var origPosition = binaryReader.BaseStream.Position;
            try
            {
                // Offset 118 holds a 32-bit pointer to one contiguous list of defaults, indexed by
                // each parameter's data index.
                binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.ParDefaultsOffset;
                long defaultValueListOffset = binaryReader.ReadUInt32();
                // For example DataIndex 10 with DataLength 4 reads the bytes at
                // defaultValueListOffset + 10 to + 13.
                binaryReader.BaseStream.Position = defaultValueListOffset + parameter.DataIndex;
                parameter.DefaultValue = binaryReader.ReadBytes(parameter.DataLength, false);
            }
            finally
            {
                binaryReader.BaseStream.Position = origPosition;
            }
        }

        /// <summary>
        /// A command record is 5 bytes: a packed word, a 16-bit value index and a one-byte name
        /// index. In the word bits 0-5 are the resource index, 6-8 the required access level, bit 9
        /// visibility and bit 10 the statistic flag.
        /// </summary>
        internal override void LoadCommandDescriptionFromStream(BinaryReader binaryReader, int cmdIndex, CommandDescription command)
        {
            ulong dimMaskNameResourceIndex = binaryReader.ReadUInt16();
            var resourceIndex = dimMaskNameResourceIndex.GetUInt16(0, 6);
            var requiredAccessLevel = dimMaskNameResourceIndex.GetUInt16(6, 3);
            var visibilityCondition = dimMaskNameResourceIndex.GetBit(9);
            var isStatisticItem = dimMaskNameResourceIndex.GetBit(10);
            var valueIndex = binaryReader.ReadUInt16();
            var nameIndex = binaryReader.ReadByte();
            // The name index byte is stored as the command number; the displayed name comes from
            // the resource index below.
            command.Number = nameIndex;
            command.SetAccess((byte)requiredAccessLevel);
            // A command that is not a statistic item has its value index replaced with 0 before
            // the lookup.
            if (!isStatisticItem)
                valueIndex = 0;

            // The value is looked up by communication object number, not by collection index,
            // through the delegate from the shared delegates.
            command.SetStatisticValue(this.ConfigurationTableDelegates.FindValueByComObjNumberDelegate, valueIndex);
            // The resource index is resolved in the History names category.
            command.NameDescription = InternalGetNameReference(NamesCategory.History, resourceIndex);
            command.IsVisible = visibilityCondition;
        }

        /// <summary>
        /// Reads one visibility table header (46 bytes) at the current position and loads the parts
        /// it points to; each part loader restores the position, so the header fields are read back
        /// to back.
        /// </summary>
        internal VisibilityDescription LoadVisibilityTableFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            // A reader position of 0 means the table pointer was 0; nothing is read and null is
            // returned, and since the position does not move, every remaining iteration of the
            // caller's loop also yields null.
            if (binaryReader.Position == 0)
                return null;

            
            var visibilityDescription = new VisibilityDescription(loadedConfiguration);

            #region * Logical operators *
            // Logical states block: a 32-bit pointer, a 16-bit count and three 16-bit first
            // indexes for types II, III and IV (12 bytes).
            var logicalStateOffset = binaryReader.ReadUInt32();
            var logicalStateCount = binaryReader.ReadUInt16();
            var typeIIIndexOffset = binaryReader.ReadUInt16();
            var typeIIIIndexOffset = binaryReader.ReadUInt16();
            var typeIVIndexOffset = binaryReader.ReadUInt16();
            // Logical states are loaded first because condition inputs look them up by index.
            LoadLogicalStatesFromStream(binaryReader, visibilityDescription, logicalStateOffset, logicalStateCount, typeIIIndexOffset, typeIIIIndexOffset, typeIVIndexOffset, loadedConfiguration);
            #endregion
            #region * Conditions *
            // Conditions block: a 32-bit pointer, a 16-bit count and the first item indexes of
            // groups B, C and D (12 bytes).
            var conditionsOffset = binaryReader.ReadUInt32();
            var conditionsCount = binaryReader.ReadUInt16();
            var groupBIndex = binaryReader.ReadUInt16();
            var groupCIndex = binaryReader.ReadUInt16();
            var groupDIndex = binaryReader.ReadUInt16();

            // The condition inputs block (6 bytes) and the mask heap block (6 bytes) follow the
            // conditions block in the header, even though they are loaded before the conditions.
            var logicalInputConditionsOffset = binaryReader.ReadUInt32();
            var logicalInputConditionCount = binaryReader.ReadUInt16();

            var maskHeapOffset = binaryReader.ReadUInt32();
            var maskHeapLength = binaryReader.ReadUInt16();
            // Each condition copies its mask and edge bytes out of OriginalMaskHeap and its inputs
            // out of ConditionInputs by index, so both must exist before LoadConditionsFromStream
            // runs.
            LoadMaskHeapFromStream(binaryReader, visibilityDescription, maskHeapOffset, maskHeapLength); // Should be loaded before conditions
            LoadConditionInputsFromStream(binaryReader, visibilityDescription, logicalInputConditionsOffset, logicalInputConditionCount); // Should be loaded before conditions
            LoadConditionsFromStream(binaryReader, visibilityDescription, conditionsOffset, conditionsCount, groupBIndex, groupCIndex, groupDIndex);
            #endregion

            #region * Logical Io Condition
            // Logical I/O assignment block: a 32-bit pointer, a 16-bit count and two 16-bit first
            // indexes (10 bytes); it comes after the conditions because each assignment points to
            // one of them.
            var logicalIoConditionAssignOffset = binaryReader.ReadUInt32();
            var logicalIoConditionAssignCount = binaryReader.ReadUInt16();
            var logicalInputFirstBIndex = binaryReader.ReadUInt16();
            var logicalInputFirstCIndex = binaryReader.ReadUInt16();
            LoadAssignConditionsFromStream(binaryReader, visibilityDescription, logicalIoConditionAssignOffset,
                logicalIoConditionAssignCount, logicalInputFirstBIndex, logicalInputFirstCIndex);
            #endregion

            return visibilityDescription;
        }
        
        /// <summary>
        /// Maps a names category to the header position of its table field or, with getCountOffset,
        /// of its count; in every case the count lies 2 bytes after the table field. A category not
        /// listed leaves -1 and causes InvalidOperationException.
        /// </summary>
        private static int GetNamesCategoryOffset(NamesCategory category, int namesOffset, bool getCountOffset)
        {
            int offset = -1;
            if (!getCountOffset)
            {
                // Table field positions relative to the base; the gap to the next category is 3
                // bytes for one-byte counts and 4 bytes for two-byte counts, for example Values at
                // +0 and Units at +3.
                switch (category)
                {
                    case NamesCategory.Values:
                        offset = namesOffset;
                        break;
                    case NamesCategory.Units:
                        offset = namesOffset + 3;
                        break;
                    case NamesCategory.ParameterLimitNames:
                        offset = namesOffset + 7;
                        break;
                    case NamesCategory.ItemGroupNames:
                        offset = namesOffset + 10;
                        break;
                    case NamesCategory.History:
                        offset = namesOffset + 13;
                        break;
                    case NamesCategory.ScreenNames:
                        offset = namesOffset + 16;
                        break;
                    case NamesCategory.CommandNames:
                        offset = namesOffset + 20;
                        break;
                    case NamesCategory.Diags:
                        offset = namesOffset + 23;
                        break;
                    case NamesCategory.DiagsKeyCodesNames:
                        offset = namesOffset + 27;
                        break;
                    case NamesCategory.Bl_bgValueNames:
                        offset = namesOffset + 31;
                        break;
                    case NamesCategory.Bb_bgValueNames:
                        offset = namesOffset + 34;
                        break;
                    case NamesCategory.Bd_bgValueNames:
                        offset = namesOffset + 37;
                        break;
                    case NamesCategory.Be_bgValueNames:
                        offset = namesOffset + 40;
                        break;
                    case NamesCategory.Bc_bgValueNames:
                        offset = namesOffset + 43;
                        break;
                    case NamesCategory.BaseVmParameterNames:
                        offset = namesOffset + 46;
                        break;
                    case NamesCategory.BaseVmBitNames:
                        offset = namesOffset + 50;
                        break;
                    case NamesCategory.BaseScrewsBitNames:
                        offset = namesOffset + 54;
                        break;
                    case NamesCategory.BitNames:
                        offset = namesOffset + 58;
                        break;
                    case NamesCategory.Languages:
                        offset = namesOffset + 61;
                        break;
                    case NamesCategory.LogBinDescrNames:
                        offset = namesOffset + 64;
                        break;
                    case NamesCategory.ConstBinDescrNames:
                        offset = namesOffset + 67;
                        break;
                    case NamesCategory.BaseVmValueNames:
                        offset = namesOffset + 70;
                        break;
                    case NamesCategory.Dimensions:
                        offset = namesOffset + 73;
                        break;
                    case NamesCategory.Bk_bgValueNames:
                        offset = namesOffset + 77;
                        break;
                    case NamesCategory.BaseVmParameterUnitNames:
                        offset = namesOffset + 81;
                        break;
                    case NamesCategory.Bx_bgValueNames:
                        offset = namesOffset + 85;
                        break;
                    case NamesCategory.Parameters:
                        offset = namesOffset + 89;
                        break;
                    case NamesCategory.CommObjSubPrefixNames:
                        offset = namesOffset + 93;
                        break;
                    case NamesCategory.Bl_bgBitNames:
                        offset = namesOffset + 97;
                        break;
                    case NamesCategory.Bb_bgBitNames:
                        offset = namesOffset + 101;
                        break;
                    case NamesCategory.IGStdM01_30:
                        offset = namesOffset + 105;
                        break;
                    case NamesCategory.IGStdM01_31:
                        offset = namesOffset + 109;
                        break;
                }
            }
            else
            {
                // Count positions, each equal to the matching table position plus 2; for example
                // Values count at +2 and Parameters count at +91.
                switch (category)
                {
                    case NamesCategory.Values:
                        offset = namesOffset + 2;
                        break;
                    case NamesCategory.Units:
                        offset = namesOffset + 5;
                        break;
                    case NamesCategory.ParameterLimitNames:
                        offset = namesOffset + 9;
                        break;
                    case NamesCategory.ItemGroupNames:
                        offset = namesOffset + 12;
                        break;
                    case NamesCategory.History:
                        offset = namesOffset + 15;
                        break;
                    case NamesCategory.ScreenNames:
                        offset = namesOffset + 18;
                        break;
                    case NamesCategory.CommandNames:
                        offset = namesOffset + 22;
                        break;
                    case NamesCategory.Diags:
                        offset = namesOffset + 25;
                        break;
                    case NamesCategory.DiagsKeyCodesNames:
                        offset = namesOffset + 29;
                        break;
                    case NamesCategory.Bl_bgValueNames:
                        offset = namesOffset + 33;
                        break;
                    case NamesCategory.Bb_bgValueNames:
                        offset = namesOffset + 36;
                        break;
                    case NamesCategory.Bd_bgValueNames:
                        offset = namesOffset + 39;
                        break;
                    case NamesCategory.Be_bgValueNames:
                        offset = namesOffset + 42;
                        break;
                    case NamesCategory.Bc_bgValueNames:
                        offset = namesOffset + 45;
                        break;
                    case NamesCategory.BaseVmParameterNames:
                        offset = namesOffset + 48;
                        break;
                    case NamesCategory.BaseVmBitNames:
                        offset = namesOffset + 52;
                        break;
                    case NamesCategory.BaseScrewsBitNames:
                        offset = namesOffset + 56;
                        break;
                    case NamesCategory.BitNames:
                        offset = namesOffset + 60;
                        break;
                    case NamesCategory.Languages:
                        offset = namesOffset + 63;
                        break;
                    case NamesCategory.LogBinDescrNames:
                        offset = namesOffset + 66;
                        break;
                    case NamesCategory.ConstBinDescrNames:
                        offset = namesOffset + 69;
                        break;
                    case NamesCategory.BaseVmValueNames:
                        offset = namesOffset + 72;
                        break;
                    case NamesCategory.Dimensions:
                        offset = namesOffset + 75;
                        break;
                    case NamesCategory.Bk_bgValueNames:
                        offset = namesOffset + 79;
                        break;
                    case NamesCategory.BaseVmParameterUnitNames:
                        offset = namesOffset + 83;
                        break;
                    case NamesCategory.Bx_bgValueNames:
                        offset = namesOffset + 87;
                        break;
                    case NamesCategory.Parameters:
                        offset = namesOffset + 91;
                        break;
                    case NamesCategory.CommObjSubPrefixNames:
                        offset = namesOffset + 95;
                        break;
                    case NamesCategory.Bl_bgBitNames:
                        offset = namesOffset + 99;
                        break;
                    case NamesCategory.Bb_bgBitNames:
                        offset = namesOffset + 103;
                        break;
                    case NamesCategory.IGStdM01_30:
                        offset = namesOffset + 107;
                        break;
                    case NamesCategory.IGStdM01_31:
                        offset = namesOffset + 111;
                        break;
                }
            }
            // -1 can only remain when the category matched neither switch, since all listed
            // offsets are non-negative.
            if (offset == -1)
                throw new InvalidOperationException("Attempt to get offset of category that is not yet defined.");
            return offset;
        }

        /// <summary>
        /// The all-ones 4-bit value, 15, marks a value or parameter with no conversion switch.
        /// </summary>
        private static bool IsValidSwitchIndex(int switchIndex)
        {
            return switchIndex != (1 << 4) - 1;
        }

        /// <summary>
        /// The all-ones 11-bit value, 2047, ends a substitution source chain.
        /// </summary>
        private static bool IsValidSubstitutedParameterSourceIndex(int sourceParIndex)
        {
            return sourceParIndex != (1 << 11) - 1;
        }

        private static void CheckPrecalculatedValues(bool isFixedResult, ConditionDescription condition, bool resultValue)
        {
            _ = condition.Precalculatable;
        }

        /// <summary>
        /// Copies the four IL-3-only flags decoded from the parameter's second word; IsAdvanced
        /// ends up with the same value already set in LoadParameterDescriptionFromStream.
        /// </summary>
        private void SetParameterIL3SpecificAttributes(ParameterDescription parameter, bool expandLimits, bool isAdvanced, bool forceEnable, bool isPeriph)
        {
            parameter.IsExpandedLimits = expandLimits;
            parameter.IsAdvanced = isAdvanced;
            parameter.IsForceEnabled = forceEnable;
            parameter.IsPeriphPar = isPeriph;
        }

        /// <summary>
        /// Each assignment is one 16-bit word read in sequence from the block pointer; SavePosition
        /// and RestorePosition bracket the reads so the header read can continue.
        /// </summary>
        private void LoadAssignConditionsFromStream(BinaryReader binaryReader, VisibilityDescription visibilityDescription,
            uint assignConditionOffset, ushort assignConditionCount, ushort assignConditionFirstLboIdx, ushort assignConditionFirstLaiIdx)
        {
            binaryReader.SavePosition();
            // The collection is bound to the visibility description's parent, cast to
            // ConfigurationTableTerminal.
            visibilityDescription.LogicalIoConditionAssignment = new ConditionAssignmentDescriptionCollection((ConfigurationTableTerminal)visibilityDescription.Parent);
            binaryReader.Position = assignConditionOffset;
            for (var assignConditionIndex = 0; assignConditionIndex < assignConditionCount; assignConditionIndex++)
            {
                visibilityDescription.LogicalIoConditionAssignment.Add(LoadAssignConditionFromStream(binaryReader,
                    visibilityDescription));
            }

            // The two first indexes are stored as read, and the assignment list itself is not
            // split by them here.
            visibilityDescription.FirstLboIndex = assignConditionFirstLboIdx;
            visibilityDescription.FirstLaiIndex = assignConditionFirstLaiIdx;

            binaryReader.RestorePosition();
        }

        private ConditionAssignmentDescription LoadAssignConditionFromStream(BinaryReader binaryReader, VisibilityDescription visibilityDescription)
        {
            var assignCondition = new ConditionAssignmentDescription();
            // Only the low 11 bits index into the conditions already loaded for this table.
            ulong conditionIndex = binaryReader.ReadUInt16();
            var index = conditionIndex.GetUInt16(0, 11);
            // 0x7FF (2047) means no condition, and Condition is left at its default; any other
            // index must be within the loaded Conditions.
            if (index != 0x7FF)
                assignCondition.Condition = visibilityDescription.Conditions[index];
            return assignCondition;
        }

        /// <summary>
        /// Copies maskHeapLength raw bytes starting at the heap pointer; conditions later slice
        /// this array by byte offset.
        /// </summary>
        private void LoadMaskHeapFromStream(BinaryReader binaryReader, VisibilityDescription visibilityDescription, uint maskHeapOffset, uint maskHeapLength)
        {
            binaryReader.SavePosition();
            try
            {
                binaryReader.Position = maskHeapOffset;
                visibilityDescription.OriginalMaskHeap = binaryReader.ReadBytes(maskHeapLength);
            }
            finally
            {
                binaryReader.RestorePosition();
            }
        }

        /// <summary>
        /// Condition records are 6 bytes each and are read in sequence, so their position in
        /// Conditions is the index used by assignments and group items.
        /// </summary>
        private void LoadConditionsFromStream(BinaryReader reader, VisibilityDescription visibilityDescription,
            uint conditionsOffset, ushort conditionsCount,
            ushort conditionsBIndex, ushort conditionsCIndex, ushort conditionsDIndex)
        {
            reader.SavePosition();
            try
            {
                visibilityDescription.Conditions = new ConditionDescriptionCollection((ConfigurationTableTerminal)visibilityDescription.Parent);
                reader.Position = conditionsOffset;
                for (var conditionIndex = 0; conditionIndex < conditionsCount; conditionIndex++)
                {
                    visibilityDescription.Conditions.Add(LoadConditionFromStream(reader, visibilityDescription));
                }

                // The group B, C and D first indexes are stored as read; the list is not split by
                // them here.
                visibilityDescription.OriginalFirstGroupBItemIndex = conditionsBIndex;
                visibilityDescription.OriginalFirstGroupCItemIndex = conditionsCIndex;
                visibilityDescription.OriginalFirstGroupDItemIndex = conditionsDIndex;
            }
            finally
            {
                reader.RestorePosition();
            }
        }

        /// <summary>
        /// A condition record is 6 bytes: a packed word, then data2 and data3. In the word bits 0-6
        /// are the input count, bit 7 the fixed-result flag, 8-14 the item count and bit 15 the
        /// fixed result value.
        /// </summary>
        private ConditionDescription LoadConditionFromStream(BinaryReader reader, VisibilityDescription visibilityDescription)
        {
            var c = new ConditionDescription();
            c.Masks = new List<byte[]>();
            c.Edges = new List<byte[]>();
            ulong condition0 = reader.ReadUInt16();
            int condition0Length = condition0.GetUInt16(0, 7);
            bool isFixedResult = condition0.GetBit(7);
            int condition0Count = condition0.GetUInt16(8, 7);
            bool ifFixedResultValue = condition0.GetBit(15);

            var data2 = reader.ReadUInt16();
            var data3 = reader.ReadUInt16();

            // data2 is offset of input conditions LBO, LAO index, LMI index.
            // data3 is offset of item masks and edges

            c.ConditionInputs = new List<ConditionInputDescription>();
            // The inputs are a contiguous run of the table's condition inputs: with data2 = 5 and
            // a count of 3, inputs 5, 6 and 7 are taken.
            for (int conditionInputIndex = data2; conditionInputIndex < data2 + condition0Length; conditionInputIndex++)
            {
                c.ConditionInputs.Add(visibilityDescription.ConditionInputs[conditionInputIndex]);
            }

            // Each item takes 2 * L heap bytes, L mask bytes followed by L edge bytes, where L is
            // MaskLengthInBytes; with data3 = 10 and L = 2, item 1 reads masks from bytes 14-15
            // and edges from 16-17.
            for (var conditionItemIndex = 0; conditionItemIndex < condition0Count; conditionItemIndex++)
            {
                var localMasks = new List<byte>();
                var localEdges = new List<byte>();
                var masksOffset = data3 + 2 * c.MaskLengthInBytes * conditionItemIndex;
                for (var maskIndex = masksOffset; maskIndex < masksOffset + c.MaskLengthInBytes; maskIndex++)
                {
                    localMasks.Add(visibilityDescription.OriginalMaskHeap[maskIndex]);
                    localEdges.Add(visibilityDescription.OriginalMaskHeap[maskIndex + c.MaskLengthInBytes]);
                }
                c.Masks.Add(localMasks.ToArray());
                c.Edges.Add(localEdges.ToArray());
            }

            CheckPrecalculatedValues(isFixedResult, c, ifFixedResultValue);
            return c;
        }

        /// <summary>
        /// Condition inputs are 2-byte words read in sequence from the pointer; the position is
        /// restored in finally so the caller's header read continues.
        /// </summary>
        private void LoadConditionInputsFromStream(BinaryReader reader, VisibilityDescription visibilityDescription, uint conditionsInputOffset, ushort conditionsInputCount)
        {
            var originalPositon = reader.Position;
            try
            {
                reader.Position = conditionsInputOffset;
                visibilityDescription.ConditionInputs = new ConditionInputDescriptionCollection((ConfigurationTableTerminal)visibilityDescription.Parent);
                for (var conditionInputIndex = 0; conditionInputIndex < conditionsInputCount; conditionInputIndex++)
                {
                    visibilityDescription.ConditionInputs.Add(LoadConditionInputFromStream(reader, visibilityDescription));
                }
            }
            finally
            {
                reader.Position = originalPositon;
            }
        }

        private ConditionInputDescription LoadConditionInputFromStream(BinaryReader reader, VisibilityDescription visibilityDescription)
        {
            var ci = new ConditionInputDescription();

            // Bits 0-12 index into the logical states already loaded for this visibility table.
            ulong logicalStateIndex = reader.ReadUInt16();
            // Logical operator A-H, L-P (for IO unit)
            ci.LogicalState = visibilityDescription.LogicalStates[logicalStateIndex.GetUInt16(0, 13)];
            logicalStateIndex.GetUInt16(13, 2);
            // Bit 15 is stored as the original result value.
            ci.OriginalResultValue = logicalStateIndex.GetBit(15);

            return ci;
        }

        /// <summary>
        /// Logical states are 5-byte records (an operation byte and two 16-bit indexes) read in
        /// sequence from the pointer; the three type indexes are stored as read, and the position
        /// is restored in finally.
        /// </summary>
        private void LoadLogicalStatesFromStream(BinaryReader binaryReader, VisibilityDescription visibilityDescription,
            uint logStateOffset, ushort logStateCount, ushort typeIIIndex, ushort typeIIIIndex, ushort typeIVIndex,
            ConfigurationTableTerminal configurationTable)
        {
            var originalPosition = binaryReader.Position;
            try
            {
                binaryReader.Position = logStateOffset;
                visibilityDescription.LogicalStates = new LogicalStateDescriptionCollection(configurationTable);
                for (var logicalStateIndex = 0; logicalStateIndex < logStateCount; logicalStateIndex++)
                {
                    visibilityDescription.LogicalStates.Add(LoadLogicalStateFromStream(binaryReader, configurationTable));
                }
                visibilityDescription.OriginalFirstTypeIIItemIndex = typeIIIndex;
                visibilityDescription.OriginalFirstTypeIIIItemIndex = typeIIIIndex;
                visibilityDescription.OriginalFirstTypeIVItemIndex = typeIVIndex;
            }
            finally
            {
                binaryReader.Position = originalPosition;
            }
        }

        private LogicalStateDescription LoadLogicalStateFromStream(BinaryReader reader,
            ConfigurationTableTerminal configurationTable)
        {
            // The operation byte is cast straight to VisibilityInputOperation, so values outside
            // the enum stay as they are.
            var inputOperationIndex = (VisibilityInputOperation)reader.ReadByte();
            var firstIndex = reader.ReadUInt16();
            var secondIndex = reader.ReadUInt16();
            // Each logical state keeps both indexes and the shared evaluation delegate, then
            // receives its operation type together with the configuration table.
            var item = new LogicalStateDescription(firstIndex, secondIndex,
                ConfigurationTableDelegates.VisibilityEvaluationDelegate);
            item.SetInputOperationType(configurationTable, inputOperationIndex);
            return item;
        }

        #endregion
    }
}
