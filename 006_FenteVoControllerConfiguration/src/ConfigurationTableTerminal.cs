/*
 * Holds a loaded configuration table: one collection per section, plus name categories, version,
 * application info and terminal settings. The loader fills the public setters. Consumers use
 * IConfigurationTerminal, which narrows the collections to interfaces and wraps setpoints and
 * values in new read-only views. Names are resolved by position through bounds-checked lookups
 * that return null instead of throwing. Fixed names fall back to a static list built from the
 * FixedName enum when the table has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration.EcuUnit;
using FenteVo.Controller.Configuration.ExtensionModule;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// A loaded configuration table as its users see it.
    /// </summary>
    public interface IConfigurationTerminal
    {
        AccessMode AccessMode { get; }
        IAllNamesCategories AllNamesCategories { get; }
        ApplicationInfo ApplicationInfo { get; }
        ICommandDescriptionCollection CommandsDescription { get; }
        INameDescriptionCollection CommonNamesDescription { get; }
        INameDescriptionCollection FixedNamesDescription { get; }
        ProgramIdentification ConfigurationCreator { get; }
        ConfigurationVersion ConfigurationVersion { get; }
        IConversionSwitchSettings ConversionSwitchSettings { get; }
        IReadOnlyList<IEcuUnitDescription> EcuUnitDescription { get; }
        IGroupDescriptionCollection GroupsDescription { get; }
        IHistoryDescriptionCollection HistoryDescription { get; }
        ILanguageDescriptionCollection LanguagesDescription { get; }
        IParameterDescriptionCollection ParametersDescription { get; }
        IValueDescriptionCollection ValuesDescription { get; }
        VisibilityDescriptionCollection VisibilityCollection { get; }
        TerminalSettings TerminalSettings { get; }

        IName GetFixedName(FixedName fixedName);
        IName GetPrefixName(int prefixIndex);
        int? GetPrefixIndex(IName prefix);
    }

    /// <summary>
    /// The configuration table of a controller terminal, as <see cref="ConfigurationTableLoader"/>
    /// fills it.
    /// </summary>
    public class ConfigurationTableTerminal : IConfigurationTerminal
    {
        public ConfigurationTableTerminal()
        {
            // Settings exist from construction, so the terminal-settings delegate finds an object
            // as soon as Configuration is set. SelectedLanguage starts at 0, the first language.
            TerminalSettings = new TerminalSettings();
        }

        public AccessMode AccessMode { get; set; }
        public IAllNamesCategories AllNamesCategories { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
        public CommandDescriptionCollection CommandsDescription { get; set; }
        public ComObjectFormatSwitchDescriptionCollection ComObjectFormatSwitchesDescription { get; set; }
        public ProgramIdentification ConfigurationCreator { get; set; }
        public ConfigurationVersion ConfigurationVersion { get; set; }
        public IConversionSwitchSettings ConversionSwitchSettings { get; set; }
        public DiagnosticCodeDescriptionCollection DiagnosticCodesDescription { get; set; }
        public EcuUnitDescriptionCollection EcuUnitDescription { get; set; }
        public ExtensionModuleDescriptionCollection ExtensionModulesDescription { get; set; }
        public GroupDescriptionCollection GroupsDescription { get; set; }
        public HistoryDescriptionCollection HistoryDescription { get; set; }
        public LanguageDescriptionCollection LanguagesDescription { get; set; }
        public NameReferencesManager NamesManager { get; set; }
        public ParameterDescriptionCollection ParametersDescription { get; set; }
        public ScreenTemplateDescriptionCollection ScreenTemplatesDescription { get; set; }
        public ValueDescriptionCollection ValuesDescription { get; set; }
        public VisibilityDescriptionCollection VisibilityCollection { get; set; }
        public TerminalSettings TerminalSettings { get; set; }

        /// <summary>
        /// Null when AllNamesCategories has not been set.
        /// </summary>
        public INameDescriptionCollection CommonNamesDescription => AllNamesCategories?[NamesCategory.CommonNames];

        /// <summary>
        /// The table's fixed names; where it holds none (no loader reads such a table), the configuration's own,
        /// named as <see cref="FixedName"/> and shared by all configurations, so that a record's prefix compares equal.
        /// </summary>
        public INameDescriptionCollection FixedNamesDescription => AllNamesCategories?[NamesCategory.FixedNames] ?? OwnFixedNames;

        /// <summary>
        /// Static, so every configuration without its own fixed names returns this same instance
        /// and its same name objects.
        /// </summary>
        private static readonly NameDescriptionCollection OwnFixedNames = new NameDescriptionCollection();

        /// <summary>
        /// Enum.GetNames orders members by underlying value. Index-based lookup with (int)fixedName
        /// therefore lands on the matching name when the members are numbered from 0 without gaps.
        /// </summary>
        static ConfigurationTableTerminal() => OwnFixedNames.AddRange(Enum.GetNames(typeof(FixedName)).Select(name => new NameDescription(new List<string> { name }, null)));

        /// <summary>
        /// The fixed name at the position of <paramref name="fixedName"/>.
        /// </summary>
        public IName GetFixedName(FixedName fixedName) => GetName(FixedNamesDescription, (int)fixedName);

        /// <summary>
        /// The alarm and history record prefix (Wrn, Sd, …) of the given index; null when the table has none.
        /// </summary>
        public IName GetPrefixName(int prefixIndex) => GetName(AllNamesCategories?[NamesCategory.HistoryPrefixNames], prefixIndex);

        public int? GetPrefixIndex(IName prefix)
        {
            // Unset categories and a prefix not in the list both end as -1 and so return null. A
            // prefix at position 2 returns 2.
            var index = AllNamesCategories?[NamesCategory.HistoryPrefixNames]?.IndexOf(prefix) ?? -1;
            return index < 0 ? (int?)null : index;
        }

        private static IName GetName(INameDescriptionCollection names, int index)
        {
            // Shared bounds check. A null collection, a negative index or one at or past Count
            // gives null rather than an exception.
            return names != null && index >= 0 && index < names.Count ? names[index] : null;
        }

        ICommandDescriptionCollection IConfigurationTerminal.CommandsDescription => CommandsDescription;
        IReadOnlyList<IEcuUnitDescription> IConfigurationTerminal.EcuUnitDescription => EcuUnitDescription;
        IGroupDescriptionCollection IConfigurationTerminal.GroupsDescription => GroupsDescription;
        IHistoryDescriptionCollection IConfigurationTerminal.HistoryDescription => HistoryDescription;
        ILanguageDescriptionCollection IConfigurationTerminal.LanguagesDescription => LanguagesDescription;

        /// <summary>
        /// Each read builds a new read-only wrapper, so two reads return different objects around
        /// the same list. Interface users cannot add or remove items.
        /// </summary>
        IParameterDescriptionCollection IConfigurationTerminal.ParametersDescription =>
            ParametersDescription == null ? null : new ParameterDescriptionCollectionReadOnly(ParametersDescription);

        IValueDescriptionCollection IConfigurationTerminal.ValuesDescription =>
            ValuesDescription == null ? null : new ValueDescriptionCollectionReadOnly(ValuesDescription);
    }

    /// <summary>
    /// Version of the configuration table, from its header.
    /// </summary>
    public class ConfigurationVersion
    {
        /// <summary>
        /// The font-format argument comes before the terminal-format argument. The byte config
        /// format is stored widened to int.
        /// </summary>
        public ConfigurationVersion(byte configFormat, int? configFormatTerminalWithFont, int? configFormatTerminal, ControllerType controllerType)
        {
            ConfigFormat = configFormat;
            ConfigFormatTerminalWithFont = configFormatTerminalWithFont;
            ConfigFormatTerminal = configFormatTerminal;
            ControllerType = controllerType;
        }

        public int ConfigFormat { get; }
        public int? ConfigFormatTerminal { get; }

        /// <summary>
        /// Font version of the terminal; null for controllers without one.
        /// </summary>
        public int? ConfigFormatTerminalWithFont { get; }

        public ControllerType ControllerType { get; }
    }

    /// <summary>
    /// The application compiled into the configuration table.
    /// </summary>
    public class ApplicationInfo
    {
        /// <summary>
        /// Groups branch and application numbers with their names so the constructor can copy them
        /// into read-only properties. The struct is passed by value.
        /// </summary>
        public struct BranchAppInfoStruct
        {
            public byte Branch;
            public byte Application;
            public IName BranchName;
            public IName ApplicationName;
        }

        public ApplicationInfo(BranchAppInfoStruct branchAppInfo, ApplicationVersion version)
        {
            Branch = branchAppInfo.Branch;
            Application = branchAppInfo.Application;
            BranchName = branchAppInfo.BranchName;
            ApplicationName = branchAppInfo.ApplicationName;
            Version = version;
        }

        public byte Branch { get; }
        public byte Application { get; }
        public IName BranchName { get; }
        public IName ApplicationName { get; }
        public ApplicationVersion Version { get; }
    }

    /// <summary>
    /// How access to setpoints and commands is controlled in the table.
    /// </summary>
    public enum AccessMode
    {
        None,
        Level0,
        PasswordLevels,
        AccessGroups,
        ManualFixedAccess,
        AccessCode
    }

    /// <summary>
    /// The only part. DescriptionCollection reports it unless a subclass overrides Part.
    /// </summary>
    public enum ConfigurationTablePart
    {
        TerminalPart
    }

    /// <summary>
    /// Access level of a setpoint or command.
    /// </summary>
    public class AccessDescription
    {
        /// <summary>
        /// CommandDescription exposes these values read-only and resets SelectedLatch to 0 whenever
        /// it sets a new level.
        /// </summary>
        public int AccessLevel { get; set; }
        public int SelectedLatch { get; set; }
    }

    public interface IValidator
    {
        void CheckValidity();
    }
}
