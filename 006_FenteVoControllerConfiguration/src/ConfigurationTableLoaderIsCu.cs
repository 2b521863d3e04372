/*
 * Reads the binary configuration table of one controller kind into description objects.
 * StaticInitConfigurationTableLoadInfo sets the fixed header offsets and name table layouts in
 * _configurationTableLoadInfo. DynamicInitConfigurationTableLoadInfo then adds the offsets that
 * depend on the table's ConfigFormat. LoadLanguagesFromStream and LoadCommandsFromStream read from
 * those format-dependent offsets and fall back to defaults when an offset is null. The per-record
 * methods unpack bit fields from words read at the reader's current position, then hand the
 * results to base-class setters or delegates.
 */
namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// From controller type IS CU
    /// </summary>
    public class ConfigurationTableLoaderIsCu : ConfigurationTableLoader
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="delegates">Delegates</param>
        /// <param name="loadingMode">Indicates loading mode (if file or interface)</param>
        public ConfigurationTableLoaderIsCu(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode) : base(delegates, loadingMode) { }

        /// <summary>
        /// Loads language information from stream
        /// </summary>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        /// <returns>Language descriptions</returns>
        public override LanguageDescriptionCollection LoadLanguagesFromStream(Cooperation.IO.BinaryReader binaryReader)
        {
            // These defaults remain when the format has no status block (ConfigFormat 32 leaves
            // both offsets null): code page 0 and EU date format.
            int codepage = 0;
            Common.LocalSettings datetimeformat = Common.LocalSettings.EU;

            if (_configurationTableLoadInfo.OnlyLanguageCodePageOffset != null)
            {
                // Seeks to an absolute offset in the table rather than reading on from the current
                // position.
                binaryReader.Position = _configurationTableLoadInfo.OnlyLanguageCodePageOffset.Value;
                // The code page is a single byte, so it ranges from 0 to 255.
                codepage = binaryReader.ReadByte();
            }

            if (_configurationTableLoadInfo.OnlyLanguageUSFormatOffset != null)
            {
                binaryReader.Position = _configurationTableLoadInfo.OnlyLanguageUSFormatOffset.Value;
                // The byte after the code page carries the date format in bit 7: set selects USA,
                // clear selects EU. The other bits of that byte are not read here.
                datetimeformat = Cooperation.BitsOperator.GetBit(binaryReader.ReadByte(), 7) ? Common.LocalSettings.USA : Common.LocalSettings.EU;
            }

            // Exactly one language is produced, which matches IsSupportedOnlyOneLanguage = true in
            // the static load info.
            LanguageDescription language = new LanguageDescription()
            {
                Name = "(only language)",
                CodePage = codepage,
                DateTimeFormat = datetimeformat,
            };

            var languages = new LanguageDescriptionCollection(null);
            languages.Add(language);

            return languages;
        }

        /// <summary>
        /// Loads group informations from stream
        /// </summary>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        /// <param name="group">Group object where loaded informations will be saved</param>
        /// <param name="groupIndex">Zero-based group index</param>
        /// <param name="loadedConfiguration">Already loaded configuration table informations</param>
        public override void LoadGroupDescriptionFromStream(Cooperation.IO.BinaryReader binaryReader, GroupDescription group, int groupIndex, ConfigurationTableTerminal loadedConfiguration)
        {
            // The group record is an organization word, the offset of its item list and 14 skipped
            // bytes, 18 bytes in all. This matches StructItemLength 18 of the Group names entry,
            // whose 14-character name starts at offset 4.
            ulong organization = binaryReader.ReadUInt16();
            // The GetUInt16 arguments are start bit and width, as the contiguous fields elsewhere
            // in this class show. Here bits 0–9 give the item count.
            int itemsOnGroupCount = Cooperation.BitsOperator.GetUInt16(organization, 0, 10);
            // Only bit 12 is used besides the count; bits 10, 11 and 13–15 are ignored.
            bool isInvisibleExternal = Cooperation.BitsOperator.GetBit(organization, 12);

            // Mask and contents identification are zeroed because this controller has
            // IsSupportedMaskForComObjectInGroup = false.
            group.Mask = 0;
            group.IsInvisibleExternal = isInvisibleExternal;
            group.ContentsIdentification = 0;
            // The group name is resolved by group index within the Group names category, not by
            // anything read from this record.
            group.NameDescription = InternalGetNameReference(Common.NamesCategory.Group, groupIndex);

            // This is an absolute stream offset, used below as a seek target.
            int firstComObjectInGroup = binaryReader.ReadUInt16();
            binaryReader.ReadBytes(14, false); // A internal HMI Value stores here
            // Saves the position just past the 18-byte header so the next group record can be read
            // in sequence after the jump to the item list.
            long groupStartPosition = binaryReader.BaseStream.Position;

            // Now go to groupstart possition and load ComObjects (parameters, values) table for group :
            binaryReader.BaseStream.Position = firstComObjectInGroup;
            // Each item is a 2-byte entry. A count of 0 adds no items but still restores the
            // position.
            for (int i = 0; i < itemsOnGroupCount; i++)
            {
                ulong comObjectPlace = binaryReader.ReadUInt16();
                // Bits 0–10 hold the index and bit 15 picks the table. For example, an entry with
                // bit 15 set and low bits equal to 5 links to parameter 5; with bit 15 clear it
                // links to value 5.
                int comObjectIndex = Cooperation.BitsOperator.GetUInt16(comObjectPlace, 0, 11);
                bool isParameter = Cooperation.BitsOperator.GetBit(comObjectPlace, 15);

                // The item stores the lookup delegate together with the index, and that pair finds
                // its value or parameter.
                GroupItemDescription item = new GroupItemDescription();

                // Connect to the value item
                if (isParameter)
                    item.SetComObject(ConfigurationTableDelegates.FindParameterByIndexDelegate, comObjectIndex);
                else
                    item.SetComObject(ConfigurationTableDelegates.FindValueByIndexDelegate, comObjectIndex);

                item.Mask = 0;
                group.Add(item);
            }

            // Returns to the end of the group header. Without this, the next group record would be
            // read from the end of this group's item list.
            binaryReader.BaseStream.Position = groupStartPosition;
        }

        /// <summary>
        /// Loads command informations from stream
        /// </summary>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        /// <param name="loadedConfiguration">Already loaded configuration table informations</param>
        public override Terminal.CommandDescriptionCollection LoadCommandsFromStream(Cooperation.IO.BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            // The base class builds the command list first. This method only overrides each
            // command's access level afterwards.
            Terminal.CommandDescriptionCollection commands = base.LoadCommandsFromStream(binaryReader, loadedConfiguration);

            int commandAccessLevel = 0;
            // With no status block (format 32), every command gets access level 0.
            if (_configurationTableLoadInfo.AllCommandsAccessLevelOffset != null)
            {
                binaryReader.BaseStream.Position = _configurationTableLoadInfo.AllCommandsAccessLevelOffset.Value;
                // A single 2-byte level at statusOffset + 2 applies to all commands alike.
                commandAccessLevel = binaryReader.ReadUInt16();
            }

            // Store access to all commands
            foreach (Terminal.CommandDescription command in commands) command.SetAccess(commandAccessLevel);

            return commands;
        }

        /// <summary>
        /// Loads diagnostic codes informations from stream
        /// </summary>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        /// <param name="loadedConfiguration">Already loaded configuration table informations</param>
        public override Terminal.DiagnosticCodeDescriptionCollection LoadDiagnosticCodesFromStream(Cooperation.IO.BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            // Callers get null rather than an empty collection for this controller.
            return null; // This controller not support diagnostic code
        }

        /// <summary>
        /// Register supported or unsupported features of the controller
        /// </summary>
        internal override void StaticInitConfigurationTableLoadInfo()
        {
            // Only header positions that are fixed for every format are set here. The status block
            // offsets are filled in by DynamicInitConfigurationTableLoadInfo.
            _configurationTableLoadInfo = new ConfigurationTableLoadInfo
            {
                ApplVersionOffset = 6,
                ApplicationVersionType = ApplicationVersionType.MajorMinor,

                NumValuesCatIOffset = 16,
                PerValuesCatIOffset = 40,
                IsSupportedOneTimeCategoryValues = false,

                IsSupportedOnlyOneLanguage = true,

                NumParametersCatPOffset = 50,
                SearchParametersOffset = 62,
                NumHistFieldsOffset = 78,
                NumCommandsOffset = 84,
                NumGroupsOffset = 88,
                DescrGroupsItemOffset = 92,
                StateIndexForNoState = 511,

                IsSupportedMaskForComObjectInGroup = false,

                SupportedAccessMode = AccessMode.PasswordLevels,

                IsSupportedRunHoursTimeStampFlag = false,
                IsRunHoursTimeStampFlagDeterminedByTimeComObject = false,
                DefaultTimeStampType = Common.TimeStampType.NoTimeStamp,

                // We supporting this name categories
                ConfigurationNamesOffsetCollection = new System.Collections.Generic.List<ConfigurationNamesOffsetDescription>()
                {
                    new ConfigurationNamesOffsetDescription   // Language name
                    {
                         // Each entry gives the header word holding the name count and the one
                         // pointing to the name table. For record-based names,
                         // StructItemNameOffset and StructItemLength locate the name inside each
                         // record. The Group entry reuses NumGroupsOffset 88 and
                         // DescrGroupsItemOffset 92, so group names come from the same 18-byte
                         // records that LoadGroupDescriptionFromStream walks.
                         NamesCategory = Common.NamesCategory.Language,
                         NumNamesIsInHeader = true,
                         NumNamesOffset = 66,
                         TabNamesOffset = 68,
                         MaxNameLength = 14,
                         ReplaceUnderscores = true,
                         NameItemType = typeof(NameDescription)
                    },

                    new ConfigurationNamesOffsetDescription   // Value name
                    {
                         NamesCategory = Common.NamesCategory.Value,
                         NumNamesIsInHeader = true,
                         NumNamesOffset = 70,
                         TabNamesOffset = 72,
                         MaxNameLength = 14,
                         ReplaceUnderscores = true,
                         NameItemType = typeof(NameDescription)
                    },

                    new ConfigurationNamesOffsetDescription    // Unit name
                    {
                         NamesCategory = Common.NamesCategory.Unit,
                         NumNamesIsInHeader = true,
                         NumNamesOffset = 74,
                         TabNamesOffset = 76,
                         MaxNameLength = 4,
                         ReplaceUnderscores = true,
                         NameItemType = typeof(NameDescription)
                    },

                    new ConfigurationNamesOffsetDescription   // State text
                    {
                        NamesCategory = Common.NamesCategory.State,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 78,
                        TabNamesOffset = 82,
                        MaxNameLength = 6,
                        StructItemNameOffset = 0,
                        StructItemLength = 10,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },

                    new ConfigurationNamesOffsetDescription   // Alarm name
                    {
                        NamesCategory = Common.NamesCategory.Alarm,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 54,
                        TabNamesOffset = 64,
                        MaxNameLength = 14,
                        StructItemNameOffset = 0,
                        StructItemLength = 22,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    },

                    new ConfigurationNamesOffsetDescription   // Group name
                    {
                        NamesCategory = Common.NamesCategory.Group,
                        NumNamesIsInHeader = true,
                        NumNamesOffset = 88,
                        TabNamesOffset = 92,
                        MaxNameLength = 14,
                        StructItemNameOffset = 4,
                        StructItemLength = 18,
                        ReplaceUnderscores = true,
                        NameItemType = typeof(NameDescription)
                    }
                }
            };
        }

        /// <summary>
        /// Dynamic init configuration table info
        /// </summary>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        /// <param name="loadedConfiguration">Already loaded configuration table informations</param>
        internal override void DynamicInitConfigurationTableLoadInfo(Cooperation.IO.BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            // The base initialization runs first, so the offsets set below take precedence over
            // anything it assigns to these fields.
            base.DynamicInitConfigurationTableLoadInfo(binaryReader, loadedConfiguration);

            int? statusOffset;
            // ConfigFormat selects where the status block starts. Format 33 puts the code page at
            // 178, the US-format byte at 179 and the access level at 180. Formats 34 and 35 use
            // 190. Any other value, including any below 32, uses 192.
            switch (loadedConfiguration.ConfigurationVersion.ConfigFormat)
            {
                case 32:
                    statusOffset = null;
                    break;

                case 33:
                    statusOffset = 178;
                    break;

                case 34:
                case 35:
                    statusOffset = 190;
                    break;

                default: // From v2.40 (0x24) - new controllers will have configuration version higher than 0x24 but from now all will use the same configuration table layout. Locos configuration table format is 0xB9
                    statusOffset = 192;
                    break;
            }

            // Only language offsets :
            _configurationTableLoadInfo.OnlyLanguageCodePageOffset = statusOffset;
            // A null status offset makes every derived offset null, so the readers fall back to
            // their defaults.
            _configurationTableLoadInfo.OnlyLanguageUSFormatOffset = statusOffset == null ? (int?)null : statusOffset + 1;

            // Access offsets :
            _configurationTableLoadInfo.AllCommandsAccessLevelOffset = statusOffset == null ? (int?)null : statusOffset + 2;

            // This flag depends only on ConfigFormat 37 and above. It is independent of the status
            // offset chosen above.
            _configurationTableLoadInfo.IsSwappedNumValues = loadedConfiguration.ConfigurationVersion.ConfigFormat >= 37;
        }

        /// <summary>
        /// Load value description from binary stream
        /// </summary>
        /// <param name="value">Value object</param>
        /// <param name="valueIndex">Value zero based index</param>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        internal override void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, Cooperation.IO.BinaryReader binaryReader)
        {
            // Value record layout: a 4-byte organization word, unit byte, driver byte, 2-byte
            // format kind and 2-byte low limit. The organization word holds decimal digits in bits
            // 0–9, alarm index in 10–18, state index in 19–27, the alarm flag in bit 28 and client
            // status in 29–31.
            ulong organization = binaryReader.ReadUInt32();
            int numDecDigits = Cooperation.BitsOperator.GetUInt16(organization, 0, 10);
            int alarmIndex = Cooperation.BitsOperator.GetUInt16(organization, 10, 9);
            // The state field is 9 bits wide, so its maximum of 511 equals StateIndexForNoState.
            int stateIndex = Cooperation.BitsOperator.GetUInt16(organization, 19, 9);
            bool hasAlarm = Cooperation.BitsOperator.GetBit(organization, 28);
            int clientStatus = Cooperation.BitsOperator.GetUInt16(organization, 29, 3);

            byte unitNameIndex = binaryReader.ReadByte();

            ulong driverStatus = binaryReader.ReadByte();
            // Driver byte: bits 0–4 are misc status, then one flag bit each for writeable (5),
            // time stamp (6) and chartable (7).
            int miscStatus = Cooperation.BitsOperator.GetUInt16(driverStatus, 0, 5);
            bool isWriteable = Cooperation.BitsOperator.GetBit(driverStatus, 5);
            bool isTimeStamp = Cooperation.BitsOperator.GetBit(driverStatus, 6);
            bool isChartable = Cooperation.BitsOperator.GetBit(driverStatus, 7);

            int formatKind = binaryReader.ReadUInt16();
            int lowLimit = binaryReader.ReadUInt16();

            // An alarm limit argument is passed only when bit 28 is set, as the decimal digit
            // count plus one (2 digits gives 3); otherwise it is null. The reader is passed on as
            // well.
            this.SetValueCommonAttributes(value, valueIndex, alarmIndex, stateIndex, unitNameIndex, clientStatus, isWriteable, false, numDecDigits, miscStatus, isTimeStamp, formatKind, isChartable, lowLimit, hasAlarm ? numDecDigits + 1 : (int?)null, binaryReader);
        }

        /// <summary>
        /// Load parameter description from binary stream
        /// </summary>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        /// <param name="parameter">Parameter object</param>
        /// <param name="parIndex">Parameter zero based index</param>
        internal override void LoadParameterDescriptionFromStream(Cooperation.IO.BinaryReader binaryReader, ParameterDescription parameter, int parIndex)
        {
            // The first 14 bytes of a parameter record are not read.
            binaryReader.ReadBytes(14, false); // Skip dummy area

            ulong organization = binaryReader.ReadUInt16();
            // Bits 0–9 of the organization word give the password level, and bits 10–15 are single
            // flags.
            int passwordLevel = Cooperation.BitsOperator.GetUInt16(organization, 0, 10);

            bool isProductInfo = Cooperation.BitsOperator.GetBit(organization, 10);
            bool productInfoWT = Cooperation.BitsOperator.GetBit(organization, 11);
            bool productInfoZ = Cooperation.BitsOperator.GetBit(organization, 12);
            bool hidePressureSensor = Cooperation.BitsOperator.GetBit(organization, 13);
            bool isGasCurveSpecific = Cooperation.BitsOperator.GetBit(organization, 14);
            bool isLibraryCurve = Cooperation.BitsOperator.GetBit(organization, 15);

            // Maps the two product-info bits to a type: info and Z give 3, info alone gives 2, Z
            // alone gives 1, neither gives 0. The WT bit is passed separately and does not affect
            // this value.
            int parGType = isProductInfo ? (productInfoZ ? 3 : 2) : (productInfoZ ? 1 : 0);

            int formatKind = binaryReader.ReadUInt16();
            int highLimit = binaryReader.ReadUInt16();

            byte contentsIdentification = binaryReader.ReadByte();

            ulong driverStatus = binaryReader.ReadByte();
            int miscStatus = Cooperation.BitsOperator.GetUInt16(driverStatus, 0, 3);
            // The driver byte splits into misc status in bits 0–2 (0–7) and decimal digits in bits
            // 3–7 (0–31).
            int numDecDigits = Cooperation.BitsOperator.GetUInt16(driverStatus, 3, 5);

            // The literal false and 0 arguments fill attributes that this record layout does not
            // carry.
            this.SetParameterCommonAttributes(binaryReader, parameter, passwordLevel, contentsIdentification, miscStatus, productInfoWT, parIndex, numDecDigits, isGasCurveSpecific, formatKind, isLibraryCurve, highLimit, false, 0, false, false, hidePressureSensor, false, parGType);
        }

        /// <summary>
        /// Load history item description from binary stream
        /// </summary>
        /// <param name="loader">Loader object</param>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        /// <param name="configurationOffsets">Configuration table offsets and sizes</param>
        /// <param name="histIndex">Zero based index of history item</param>
        /// <param name="histItem">History item</param>
        internal override void LoadHistoryItemDescriptionFromStream(ConfigurationTableLoader loader, Cooperation.IO.BinaryReader binaryReader, ConfigurationTableLoadInfo configurationOffsets, int histIndex, HistoryDescriptionItem histItem)
        {
            // The first 6 bytes of a history record are not read.
            binaryReader.ReadBytes(6, false);

            // Each index takes the low 9 bits of its own 2-byte word, so both range from 0 to 511.
            int comObjectIndex = Cooperation.BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 9);
            int globalAlarmIndex = Cooperation.BitsOperator.GetUInt16((ulong)binaryReader.ReadUInt16(), 0, 9);

            this.CommonSetHistItem(loader, histItem, comObjectIndex, globalAlarmIndex, histIndex);
        }

        /// <summary>
        /// Load command description from binary stream
        /// </summary>
        /// <param name="binaryReader">IO stream (binary reader)</param>
        /// <param name="cmdIndex">Command zero based index</param>
        /// <param name="command">Command object</param>
        internal override void LoadCommandDescriptionFromStream(Cooperation.IO.BinaryReader binaryReader, int cmdIndex, Terminal.CommandDescription command)
        {
            // A command record supplies only its 2-byte number here; other command attributes come
            // from the base loader and from LoadCommandsFromStream.
            command.Number = binaryReader.ReadUInt16();
        }
    }
}
