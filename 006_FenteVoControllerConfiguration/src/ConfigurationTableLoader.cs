/*
 * Reads a controller configuration image from a memory stream and builds a
 * ConfigurationTableTerminal from it. Static helpers work out the configuration version and
 * controller type from fixed header bytes, and they check the image CRC before any content is
 * parsed. LoadFromStream then calls a fixed sequence of virtual section loaders on one shared
 * reader. Each later loader gets the partly built configuration, so the collections loaded before
 * it are already set. Subclasses supply the offsets and format choices through
 * ConfigurationTableLoadInfo and the abstract members, and the default section bodies come from
 * the Common* extension methods.
 */
using System;
using System.Linq;
using FenteVo.Controller.Configuration.EcuUnit;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration.ExtensionModule;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Base for format-specific loaders; subclasses must provide static load info, value and
    /// parameter parsing, and may override any section loader whose default returns null.
    /// </summary>
    public abstract class ConfigurationTableLoader
    {
        /// <summary>
        /// Set by the two-argument DynamicInitConfigurationTableLoadInfo, so it only holds the
        /// configuration being loaded once LoadFromStream has reached that step.
        /// </summary>
        protected ConfigurationTableTerminal _loadedConfiguration;
        /// <summary>
        /// Fresh loader: the names manager wraps this loader's own _allNames, which field
        /// initialisers create before this body runs and LoadAllNamesFromStream later fills. Load
        /// info stays null until LoadFromStream calls StaticInitConfigurationTableLoadInfo.
        /// </summary>
        protected ConfigurationTableLoader(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode)
        {
            _configurationTableDelegates = delegates;
            _loadingMode = loadingMode;
            _namesManager = new NameReferencesManager(_allNames);
        }

        /// <summary>
        /// Loader built around existing load info and an existing names manager; with non-null
        /// cfgTableLoadInfo, LoadFromStream skips StaticInitConfigurationTableLoadInfo.
        /// </summary>
        protected ConfigurationTableLoader(ConfigurationTableDelegates delegates, TerminalLoadingMode loadingMode,
            ConfigurationTableLoadInfo cfgTableLoadInfo, NameReferencesManager namesManager)
        {
            _configurationTableDelegates = delegates;
            _loadingMode = loadingMode;
            _configurationTableLoadInfo = cfgTableLoadInfo;
            _namesManager = namesManager;
        }

        protected ConfigurationTableLoadInfo _configurationTableLoadInfo;
        public ConfigurationTableDelegates ConfigurationTableDelegates => _configurationTableDelegates;
        internal ConfigurationTableLoadInfo ConfigurationTableLoadInfo => _configurationTableLoadInfo;
        /// <summary>
        /// The initialiser is overwritten by both constructors, which take the mode as an argument.
        /// </summary>
        internal TerminalLoadingMode _loadingMode = TerminalLoadingMode.MonitoringOnly;

        private readonly NameReferencesManager _namesManager;
        private readonly IAllNamesCategories _allNames = new AllNamesCategories();
        private readonly ConfigurationTableDelegates _configurationTableDelegates;

        /// <summary>
        /// Inteli4 needs terminal format 7 or more; a null format compares false, so it falls back
        /// to 16-bit. Other types qualify by enum order: Inteli6 and anything declared after it use
        /// CRC32.
        /// </summary>
        public static bool IsSupportedCrc32Bit(ControllerType controllerId, int? configFormatTerminal)
        {
            switch (controllerId)
            {
                case ControllerType.Inteli4:
                    return configFormatTerminal >= 7;

                default:
                return controllerId >= ControllerType.Inteli6;
            }
        }

        /// <summary>
        /// Null means not classic; otherwise any type declared before Inteli in the enum counts as
        /// classic line.
        /// </summary>
        public static bool IsClassicLineController(ControllerType? controllerType)
        {
            return controllerType != null && controllerType < ControllerType.Inteli;
        }

        /// <summary>
        /// Moves the stream position as a side effect. For classic line, byte 9 is the
        /// configuration version; only Inteli2_CL with version 36 or more stores a terminal format,
        /// at byte 137. For example, a byte of 40 gives Inteli2_CL and reads byte 137, while 70
        /// maps to Inteli3_CL and gives null. Non-classic images keep it at byte 5.
        /// </summary>
        public static int? GetConfigFormatTerminal(BinaryReader binaryReader, ControllerType? expectedControllerType = null)
        {
            if (IsClassicLineController(expectedControllerType))
            {
                binaryReader.BaseStream.Position = 9;
                var configVersion = binaryReader.ReadByte();
                var controllerType = GetClassicControllerType(configVersion);
                if (controllerType != ControllerType.Inteli2_CL || configVersion < 36)
                    return null;
                binaryReader.BaseStream.Position = 137;
                return binaryReader.ReadByte();
            }

            binaryReader.BaseStream.Position = 5;
            return binaryReader.ReadByte();
        }

        /// <summary>
        /// The caller's expected type picks the header layout, because a classic image cannot be
        /// told apart before its version byte is read.
        /// </summary>
        public static ConfigurationVersion LoadConfigurationVersionFromStream(System.IO.MemoryStream stream, ControllerType? expectedControllerType)
        {
            return IsClassicLineController(expectedControllerType) ? LoadConfigurationVersionFromStreamClassic(stream) : LoadConfigurationVersionFromStream(stream);
        }

        /// <summary>
        /// Non-classic header: bytes 4, 5 and 6 hold the major version, terminal format and
        /// controller type. The font version is read next, and it moves the position. CheckCrc runs
        /// last and throws WrongConfigurationCrcException on a mismatch, so no version is returned
        /// for a corrupt image.
        /// </summary>
        public static ConfigurationVersion LoadConfigurationVersionFromStream(System.IO.MemoryStream stream)
        {
            var reader = new BinaryReader(stream, true);
            reader.BaseStream.Position = 4;
            var cfgVersionMaj = reader.ReadByte();
            var cfgVersionTerm = reader.ReadByte();
            var cfgVersionVendor = reader.ReadByte();
            var fontVersion = LoadCfgVersionFont(cfgVersionVendor, cfgVersionTerm, reader);

            CheckCrc((ControllerType)cfgVersionVendor, reader);

            return new ConfigurationVersion(cfgVersionMaj, fontVersion, cfgVersionTerm, (ControllerType) cfgVersionVendor);
        }

        /// <summary>
        /// Classic images keep no vendor byte, so the controller type is derived from the version
        /// byte at 9. The font version is always null here.
        /// </summary>
        public static ConfigurationVersion LoadConfigurationVersionFromStreamClassic(System.IO.MemoryStream stream)
        {
            using (var reader = new BinaryReader(stream, true))
            {
                reader.BaseStream.Position = 9;
                var cfgVersion = reader.ReadByte();
                var cType = GetClassicControllerType(cfgVersion);
                var term = GetConfigFormatTerminal(reader, cType);

                CheckCrc(cType, reader);

                return new ConfigurationVersion(cfgVersion, null, term, cType);
            }
        }

        /// <summary>
        /// Reads the application version at ApplVersionOffset in the layout named by the load info.
        /// The branch info is read straight after it, so its two bytes must follow the version
        /// bytes in every layout. An unknown layout throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual ApplicationInfo LoadApplicationInfoFromStream(BinaryReader binaryReader)
        {
            binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.ApplVersionOffset;
            ApplicationVersion appbinfo;
            switch (ConfigurationTableLoadInfo.ApplicationVersionType)
            {
                case ApplicationVersionType.MajorMinorPatchBuild:
                    appbinfo = LoadMNPBVersionFromStream(binaryReader);
                    break;

                case ApplicationVersionType.MajorMinorPatch:
                    appbinfo = LoadMNPLegacyVersionFromStream(binaryReader);
                    break;

                case ApplicationVersionType.MajorMinor:
                    appbinfo = LoadMNLegacyVersionFromStream(binaryReader);
                    break;

                default:
                    throw new ArgumentOutOfRangeException($"Unknown application version type.");
            }

            return new ApplicationInfo(LoadBranchAppInfoFromStream(binaryReader), appbinfo); // Branch application is loaded with fixed format always
        }

        /// <summary>
        /// Returns null when the load info says the format has no configuration creator record.
        /// </summary>
        public virtual ProgramIdentification LoadConfigurationCreatorFromStream(BinaryReader binaryReader)
        {
            if (ConfigurationTableLoadInfo.IsSupportedConfigurationCreator)
            {
                binaryReader.BaseStream.Position = ConfigurationTableLoadInfo.ConfigurationCreatorOffset;

                //Load configuration creator from config file
                ProgramCode programCode;
                ApplicationVersion appVersion;

                switch (ConfigurationTableLoadInfo.ConfigurationCreatorVersionType)
                {
                    case ApplicationVersionType.MajorMinorPatchBuild:
                        // Full layout: one program-code byte followed by the four-byte
                        // major-minor-patch/build version.
                        programCode = (ProgramCode)binaryReader.ReadByte();
                        appVersion = LoadMNPBVersionFromStream(binaryReader);
                        break;

                    case ApplicationVersionType.MajorMinorPatch:
                        // Packed layout: a single 16-bit word is cut into four-bit fields through
                        // GetByte. (0, 4) gives the program code, and (12, 4), (8, 4), (4, 4) give
                        // the three version numbers in that order.
                        var appVersionRaw = (ulong)binaryReader.ReadUInt16();
                        programCode = (ProgramCode)appVersionRaw.GetByte(0, 4);
                        appVersion = new ApplicationVersion(appVersionRaw.GetByte(12, 4), appVersionRaw.GetByte(8, 4),
                            appVersionRaw.GetByte(4, 4));
                        break;

                    default:
                        throw new ArgumentOutOfRangeException($"Unsupported configuration creator version type");
                }

                return new ProgramIdentification(programCode, appVersion);
            }

            return null;
        }

        /// <summary>
        /// Base formats have no format switch section; subclasses override to supply one.
        /// </summary>
        public virtual ComObjectFormatSwitchDescriptionCollection LoadComObjectFormatSwitchesFromStream(
            BinaryReader binaryReader)
        {
            return null;
        }

        /// <summary>
        /// Base formats carry no conversion switch settings, so null is stored on the
        /// configuration.
        /// </summary>
        public virtual IConversionSwitchSettings LoadConversionSwitchSettingsFromStream(BinaryReader binaryReader)
        {
            return null;
        }

        /// <summary>
        /// This and the following section loaders forward to shared Common* extension
        /// implementations; overriding one changes only that section.
        /// </summary>
        public virtual ValueDescriptionCollection LoadValuesFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) => 
            this.CommonLoadValuesFromStream(binaryReader, loadedConfiguration);

        public virtual ParameterDescriptionCollection LoadParametersFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadParametersFromStream(binaryReader, loadedConfiguration);

        public virtual GroupDescriptionCollection LoadGroupsFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadGroupsFromStream(binaryReader, loadedConfiguration);

        public virtual HistoryDescriptionCollection LoadHistoryFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadHistoryFromStream(binaryReader, loadedConfiguration);

        public virtual CommandDescriptionCollection LoadCommandsFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadCommandsFromStream(binaryReader, loadedConfiguration);
        
        public virtual LanguageDescriptionCollection LoadLanguagesFromStream(BinaryReader binaryReader) =>
            this.CommonLoadLanguagesFromStream(binaryReader);

        public virtual DiagnosticCodeDescriptionCollection LoadDiagnosticCodesFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadDiagnosticCodesFromStream(binaryReader, loadedConfiguration);

        public virtual EcuUnitDescriptionCollection LoadEcuUnitsFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadEcuUnitsFromStream(binaryReader, loadedConfiguration);

        public virtual ScreenTemplateDescriptionCollection LoadScreenTemplatesFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadScreenTemplatesFromStream(binaryReader, loadedConfiguration);

        public virtual ExtensionModuleDescriptionCollection LoadExtensionModulesFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadExtensionModulesFromStream(binaryReader, loadedConfiguration);

        /// <summary>
        /// Entry point. Static load info is set first, because the dynamic init and every loader
        /// read offsets from it. The version read also validates the CRC, so a corrupt image throws
        /// before any parsing. Languages come before names because the names loader needs them.
        /// Names must be loaded before application info, which resolves name references. Each later
        /// section gets cfg, with the sections before it already assigned, so reordering these
        /// lines can leave a loader reading a null collection.
        /// </summary>
        public ConfigurationTableTerminal LoadFromStream(System.IO.MemoryStream stream, ControllerType? expectedControllerType )
        {
            var binaryReader = new BinaryReader(stream, true);
            if(ConfigurationTableLoadInfo == null)
                StaticInitConfigurationTableLoadInfo();

            var cfg = new ConfigurationTableTerminal()
            {
                ConfigurationVersion = LoadConfigurationVersionFromStream(stream, expectedControllerType),
                NamesManager = _namesManager
            };

            // Runs before AccessMode is copied, so a subclass can adjust load info from the header
            // of this particular image.
            DynamicInitConfigurationTableLoadInfo(binaryReader, cfg);
            cfg.AccessMode = ConfigurationTableLoadInfo.SupportedAccessMode;
            var languages = cfg.LanguagesDescription = LoadLanguagesFromStream(binaryReader);
            cfg.AllNamesCategories = LoadAllNamesFromStream(binaryReader, languages);
            cfg.ApplicationInfo = LoadApplicationInfoFromStream(binaryReader);
            cfg.ConfigurationCreator = LoadConfigurationCreatorFromStream(binaryReader);
            cfg.ComObjectFormatSwitchesDescription = LoadComObjectFormatSwitchesFromStream(binaryReader);
            cfg.ConversionSwitchSettings = LoadConversionSwitchSettingsFromStream(binaryReader);
            cfg.ValuesDescription = LoadValuesFromStream(binaryReader, cfg);
            cfg.ParametersDescription = LoadParametersFromStream(binaryReader, cfg);
            cfg.GroupsDescription = LoadGroupsFromStream(binaryReader, cfg);
            cfg.HistoryDescription = LoadHistoryFromStream(binaryReader, cfg);
            cfg.CommandsDescription = LoadCommandsFromStream(binaryReader, cfg);
            cfg.DiagnosticCodesDescription = LoadDiagnosticCodesFromStream(binaryReader, cfg);
            cfg.EcuUnitDescription = LoadEcuUnitsFromStream(binaryReader, cfg);
            cfg.ScreenTemplatesDescription = LoadScreenTemplatesFromStream(binaryReader, cfg);
            cfg.ExtensionModulesDescription = LoadExtensionModulesFromStream(binaryReader, cfg);
            cfg.VisibilityCollection = LoadVisibilityDescriptionFromStream(binaryReader, cfg);

            return cfg;
        }

        /// <summary>
        /// Builds the reverse side of parameter substitution: each substituted parameter is added
        /// to the SubstitutedParametersDescription of every source it lists. Call it only after
        /// ParametersDescription is loaded, since LINQ Where throws ArgumentNullException on a null
        /// collection.
        /// </summary>
        public void UpdateAllConfigurationLinks(ConfigurationTableTerminal configuration)
        {
            // SUBSTITUTED PARAMETERS ----------------------------------------------------------------------------------
            var substParameters = configuration.ParametersDescription.Where(p => p.IsSubstituted);
            foreach (var substParameter in substParameters)
            {
                var sourceParameters = substParameter.SubstSourceParametersDescription;

                foreach (var sourceParameter in sourceParameters)
                {
                    sourceParameter.SubstitutedParametersDescription.Add(substParameter);
                }
            }
        }

        /// <summary>
        /// Group-level hook used by the group section loader; the base ignores groupIndex.
        /// </summary>
        public virtual void LoadGroupDescriptionFromStream(BinaryReader binaryReader, GroupDescription group, int groupIndex, ConfigurationTableTerminal loadedConfiguration) =>
            this.CommonLoadGroupDescriptionFromStream(binaryReader, group, loadedConfiguration);

        /// <summary>
        /// Fills this loader's _allNames, the same object the names manager from the first
        /// constructor reads from.
        /// </summary>
        protected virtual IAllNamesCategories LoadAllNamesFromStream(BinaryReader binaryReader, LanguageDescriptionCollection languages)
        {
            return new ConfigurationTableLoaderNames(_configurationTableLoadInfo, _configurationTableDelegates)
                    .LoadAllNamesFromStream(_allNames, binaryReader, languages);
        }

        /// <summary>
        /// Resolves a name through the names manager by category and index.
        /// </summary>
        internal IName InternalGetName(NamesCategory category, int nameIndex)
        {
            return _namesManager.GetName(category, nameIndex);
        }

        /// <summary>
        /// Returns the manager's reference form of a name rather than going through GetName; branch
        /// info uses this for its fixed name indices.
        /// </summary>
        internal IName InternalGetNameReference(NamesCategory category, int nameIndex)
        {
            return _namesManager.GetNameReference(category, nameIndex);
        }

        /// <summary>
        /// Visibility is not part of the base format, so LoadFromStream stores null unless a
        /// subclass overrides this.
        /// </summary>
        internal virtual VisibilityDescriptionCollection LoadVisibilityDescriptionFromStream(
            BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            // Default impl
            return null;
        }

        /// <summary>
        /// Override point for load info that depends on the image contents; _loadedConfiguration is
        /// already set when it is called.
        /// </summary>
        internal virtual void DynamicInitConfigurationTableLoadInfo(BinaryReader binaryReader)
        {
            // Default impl
        }

        /// <summary>
        /// LoadFromStream calls this overload, which stores the configuration before forwarding so
        /// overrides of the parameterless form can reach it.
        /// </summary>
        internal virtual void DynamicInitConfigurationTableLoadInfo(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            // Because DynamicInitConfigurationTableLoadInfo() should not have params we must set loadedConfiguration here
            _loadedConfiguration = loadedConfiguration;
            DynamicInitConfigurationTableLoadInfo(binaryReader);
        }

        /// <summary>
        /// Per-command hook used by the command section loader.
        /// </summary>
        internal virtual void LoadCommandDescriptionFromStream(BinaryReader binaryReader, int cmdIndex, CommandDescription command) =>
            this.CommonLoadCommandDescriptionFromStream(binaryReader, cmdIndex, command);


        /// <summary>
        /// Per-history-item hook; the base forwards to the shared implementation with the given
        /// offsets.
        /// </summary>
        internal virtual void LoadHistoryItemDescriptionFromStream(ConfigurationTableLoader loader, BinaryReader binaryReader, ConfigurationTableLoadInfo configurationOffsets, int histIndex, HistoryDescriptionItem histItem) =>
            this.CommonLoadHistoryItemDescriptionFromStream(binaryReader, configurationOffsets, histIndex, histItem);
        

        /// <summary>
        /// Sets bit prefix names for a value description at valIndex through the shared
        /// implementation.
        /// </summary>
        internal virtual void SetBitPrefixNames(BinaryReader binaryReader, ValueDescription value, int valIndex) =>
            this.CommonSetBitPrefixNames(binaryReader, value, valIndex);

        /// <summary>
        /// Format-specific parsing of a single value entry.
        /// </summary>
        internal abstract void LoadValueDescriptionFromStream(ValueDescription value, int valueIndex, BinaryReader binaryReader);
        /// <summary>
        /// Must fill _configurationTableLoadInfo; LoadFromStream reads its offsets right after
        /// calling it.
        /// </summary>
        internal abstract void StaticInitConfigurationTableLoadInfo();
        internal abstract void LoadParameterDescriptionFromStream(BinaryReader binaryReader,
            ParameterDescription parameter, int parIndex);

        /// <summary>
        /// Reads the history time stamp type through the shared implementation.
        /// </summary>
        internal virtual TimeStampType LoadHistoryTimeStampTypeFromStream(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            return this.CommonLoadHistoryTimeStampTypeFromStream(binaryReader, loadedConfiguration);
        }

        #region Configuration: Reader Private methods

        /// <summary>
        /// The stored checksum is the first four bytes. Inteli2_CL images also keep a two-byte
        /// modification id, so the checked data starts at 6 instead of 4 and runs to the end of the
        /// stream. For a 1000-byte non-CL image, bytes 4 to 999 (996 bytes) are checked. The
        /// terminal format read afterwards chooses CRC32 or CRC16; for CRC16, only a 16-bit part of
        /// the stored value taken with GetUInt16(0, 16) is compared.
        /// </summary>
        private static void CheckCrc(ControllerType controllerId, BinaryReader binaryReader)
        {
            binaryReader.BaseStream.Position = 0;

            var crc = binaryReader.ReadUInt32();

            if (controllerId == ControllerType.Inteli2_CL)
                binaryReader.ReadUInt16(); // Configuration modification id

            var offset = controllerId == ControllerType.Inteli2_CL ? 6 : 4;
            var dataBytes = binaryReader.ReadBytes((uint)(binaryReader.BaseStream.Length - offset));
            // Read after the data bytes because it seeks to its own header position.
            var configFormatTerminal = GetConfigFormatTerminal(binaryReader, controllerId);


            uint counted;

            if (IsSupportedCrc32Bit(controllerId, configFormatTerminal))
            {
                counted = CyclicRedundancyCheck.CountCRC32(dataBytes, (uint)dataBytes.Length);
            }
            else
            {
                crc = crc.GetUInt16(0, 16);
                counted = CyclicRedundancyCheck.CountCRC16(dataBytes, (uint)dataBytes.Length);
            }
            
            if (crc != counted)
                throw new WrongConfigurationCrcException(crc, counted);
        }

        /// <summary>
        /// Classic controller type comes from version byte ranges: below 32 is Inteli1, 32 to 63 is
        /// Inteli2_CL, and 64 or more is Inteli3_CL.
        /// </summary>
        private static ControllerType GetClassicControllerType(byte cfgVersion)
        {
            if (cfgVersion >= 32)
                if (cfgVersion >= 64)
                    return ControllerType.Inteli3_CL;

                else
                    return ControllerType.Inteli2_CL;

            return ControllerType.Inteli1;
        }

        /// <summary>
        /// Only the listed controller types store a font version. It sits at byte 24 when the
        /// terminal format is 3 or more and at byte 30 otherwise, so format 2 reads byte 30. All
        /// other types return null without moving the stream.
        /// </summary>
        private static int? LoadCfgVersionFont(int controllerId, int cfgVersionTerm, BinaryReader binaryReader)
        {
            var vendor = (ControllerType)(byte)controllerId;

            switch (vendor)
            {
                case ControllerType.Inteli6:
                case ControllerType.Inteli7:
                case ControllerType.DcBluebox:
                case ControllerType.DcBasic:
                case ControllerType.DcBasicPlus:
                case ControllerType.DcMain:
                case ControllerType.DcSwitchboard:
                case ControllerType.DcSolar:
                    binaryReader.BaseStream.Position = cfgVersionTerm >= 3 ? 24 : 30;
                    return binaryReader.ReadByte();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Two bytes at the current position, passed on as minor and patch.
        /// </summary>
        private static ApplicationVersion LoadMNPLegacyVersionFromStream(BinaryReader binaryReader)
        {
            var minor = binaryReader.ReadByte();
            var patch = binaryReader.ReadByte();
            return new ApplicationVersion(minor, patch);
        }

        /// <summary>
        /// One byte at the current position, used as the major version.
        /// </summary>
        private static ApplicationVersion LoadMNLegacyVersionFromStream(BinaryReader binaryReader)
        {
            var major = binaryReader.ReadByte();
            return new ApplicationVersion(major);
        }

        /// <summary>
        /// Two 16-bit words: the packed major-minor-patch, then the build number.
        /// </summary>
        private static ApplicationVersion LoadMNPBVersionFromStream(BinaryReader binaryReader)
        {
            var majorMinorPatch = binaryReader.ReadUInt16();
            var buildNumber = binaryReader.ReadUInt16();
            return new ApplicationVersion(majorMinorPatch, buildNumber);
        }

        #region ApplicationInfo

        /// <summary>
        /// Reads branch and application bytes at the current position, which is right after the
        /// application version. The display names are fixed ApplicationInfo name references at
        /// indices 11 and 10, so names must already be loaded.
        /// </summary>
        private ApplicationInfo.BranchAppInfoStruct LoadBranchAppInfoFromStream(BinaryReader binaryReader)
        {
            return new ApplicationInfo.BranchAppInfoStruct
            {
                Branch = binaryReader.ReadByte(),
                Application = binaryReader.ReadByte(),
                BranchName = InternalGetNameReference(NamesCategory.ApplicationInfo, 11),
                ApplicationName = InternalGetNameReference(NamesCategory.ApplicationInfo, 10),

            };
        }
        #endregion
        #endregion
    }
}
