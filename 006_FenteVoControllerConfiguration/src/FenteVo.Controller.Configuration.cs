/*
 * Describes how a controller configuration table is laid out and loaded, and models the names and
 * parameter descriptions read from it. ConfigurationTableLoadInfo holds byte offsets and format
 * flags for one table layout, and SubtableLoaderBase uses a stream header to read a run of item
 * descriptions from a reader. Names are grouped by category in AllNamesCategories, and each
 * NameDescription picks one string per language from the current terminal settings.
 * NameDescriptionValidatorIL3 caps the name count of each category, and NameReferencesManager
 * looks names up by category and index and counts how many holders refer to each.
 * ParameterDescription carries access, substitution and force-value state, and the parameter
 * collections filter, search and wrap it, either read-only or through proxies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Cooperation;
using FenteVo.Cooperation.Collections;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;
using FenteVo.Controller.DataTypes;
using FenteVo.Cooperation.Exceptions;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Layout description for one configuration table format: offsets into the binary image plus
    /// flags for which optional features and field widths that format uses.
    /// </summary>
    public class ConfigurationTableLoadInfo
    {
        /// <summary>
        /// Only the categories used for parameter, limit, group and history names, the time com
        /// object number, the group table base offset and the extended-group flag get explicit
        /// defaults. Every other property keeps its type default, which is zero, false or null.
        /// ConfigurationNamesOffsetCollection therefore starts null and must be assigned before
        /// FindNameCategory is called.
        /// </summary>
        public ConfigurationTableLoadInfo()
        {
            CategoryForParameterNames = NamesCategory.Setpoints;
            CategoryForParameterLimitNames = NamesCategory.Values;
            CategoryForGroupNames = NamesCategory.Groups;
            CategoryForHistoryNames = NamesCategory.HistoryItems;
            TimeComObjectNumber = 24554;
            GroupTableBaseOffset = 0;
            IsSupportedExtendedGroupItems = false;
        }

        public long DescrLangOffset { get; set; }
        public uint DescrLangItemLength { get; set; }
        public long DescrNamesItemOffset { get; set; }
        public long NumLanguagesOffset { get; set; }
        public uint LangNameMaxLength { get; set; }
        public long ApplVersionOffset { get; set; }
        public ApplicationVersionType ApplicationVersionType { get; set; }
        public ApplicationVersionType ConfigurationCreatorVersionType { get; set; }
        public long NumValuesCatIOffset { get; set; }

        public long PerValuesCatIOffset { get; set; }
        public long NumParametersCatPOffset { get; set; }
        public long SearchParametersOffset { get; set; }
        public long NumGroupsOffset { get; set; }
        public long DescrGroupsItemOffset { get; set; }
        public long DescrGroupsItemLength { get; set; }
        public long NumHistFieldsOffset { get; set; }
        public long NumCommandsOffset { get; set; }
        /// <summary>
        /// Nullable offsets let a layout leave an item unset, which is distinct from a valid offset
        /// of zero.
        /// </summary>
        public long? NumDiagNamesOffset { get; set; }
        public long NumPrefixBinValsOffset { get; set; }
        public long NumParAliasesOffset { get; set; }
        public int? SubtablesOffset { get; set; }
        public int? EcuUnitCodeOffset { get; set; }
        public int? EcuUnitIgnoreLampsOffset { get; set; }
        public bool NameOffsetsIsInLangItem { get; set; }
        public bool NamesArrayOffsetsAreAbsolute { get; set; }
        public List<ConfigurationNamesOffsetDescription> ConfigurationNamesOffsetCollection { get; set; }
        public bool IsNumOfValuesByte { get; set; }
        public bool IsLenOfValuesDataByte { get; set; }
        public bool IsLenOfValueStatesDataByte { get; set; }
        public NamesCategory CategoryForParameterNames { get; set; }
        public NamesCategory CategoryForParameterLimitNames { get; set; }
        public NamesCategory CategoryForGroupNames { get; set; }
        public NamesCategory CategoryForHistoryNames { get; set; }
        public bool IsNumOfGroupsByte { get; set; }
        public bool IsNumHistFieldsByte { get; set; }
        public bool IsHistItemDescriptionWord { get; set; }
        public int StateIndexForNoState { get; set; }
        public bool IsSupportedOneTimeCategoryValues { get; set; }
        public bool IsSupportedMaskForComObjectInGroup { get; set; }
        public AccessMode SupportedAccessMode { get; set; }
        public bool IsSupportedHidingItems { get; set; }
        public bool IsSupportedMaskForGroup { get; set; }
        public bool IsSupportedBitPrefix { get; set; }
        public bool IsSupportedBitPrefixesFor32BitValue { get; set; }
        public bool IsSupportedConfigurationCreator { get; set; }
        public bool AreAllAddresses32Bit { get; set; }
        public bool IsSupportedUnifiedNamesHeap { get; set; }
        public int NamesHeapAccessVectorOffset { get; set; }
        public int NamesHeapContentsOffset { get; set; }
        public int? AllCommandsAccessLevelOffset { get; set; }
        public int PasswordLevelsDisabledOffset { get; set; }
        public int SearchParAliasesOffset { get; set; }
        public int DescrParAliasesOffset { get; set; }
        public int DescrParAliasesStructLength { get; set; }
        public long ParDefaultsOffset { get; set; }
        public long ConfigurationCreatorOffset { get; set; }
        public bool IsSupportedForceValue { get; set; }
        public long NumForceValuesOffset { get; set; }
        public long SearchForceValuesOffset { get; set; }
        public long DescrForceValuesStructLength { get; set; }
        public bool IsSupportedMaskForBitNames { get; set; }
        public bool IsSupportedBitNamesVector { get; set; }
        public long BitNamesVectorOffset { get; set; }
        public bool IsSupportedRunHoursTimeStampFlag { get; set; }
        public long RunHoursTimeStampFlagOffset { get; set; }
        public int RunHoursTimeStampFlagBitIndex { get; set; }
        public bool IsRunHoursTimeStampFlagDeterminedByTimeComObject { get; set; }
        public int TimeComObjectNumber { get; set; }
        public TimeStampType DefaultTimeStampType { get; set; }
        public long GlobalFormatSwitchSettingsOffset { get; set; }
        public long ComObjectFormatSwitchesOffset { get; set; }
        public ushort NumItemsHiddenFunctions { get; set; }
        public uint HiddenFunctionsTableOffset { get; set; }
        public uint VisibilityTableOffset { get; set; }
        public uint GroupTableBaseOffset { get; set; }
        public bool IsSupportedExtendedGroupItems { get; set; }
        public bool IsSupportedOnlyOneLanguage { get; set; }
        public int? OnlyLanguageCodePageOffset { get; set; }
        public int? OnlyLanguageUSFormatOffset { get; set; }
        public bool IsSwappedNumValues { get; set; }
        public bool IsNamesHeapAccessVectorItemWord { get; set; }
        public int? NumScreenTemplatesOffset { get; set; }
        public int? ScreenTemplatesTableOffset { get; set; }
        /// <summary>
        /// List.Find returns the first description whose category matches, or null when none does.
        /// If a category is listed twice, only its first entry is ever returned.
        /// </summary>
        public ConfigurationNamesOffsetDescription FindNameCategory(NamesCategory namesCategory)
        {
           return ConfigurationNamesOffsetCollection.Find(item => item.NamesCategory == namesCategory);
        }

        public ushort? NumExtensionModuleOffset { get; set; }
        public int? DescrExtensionModulesOffset { get; set; }
    }
}


namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Template for reading one subtable: a subclass supplies the empty collection, the set of
    /// accepted header versions, and the reader for a single item. Load drives these three in a
    /// fixed order.
    /// </summary>
    internal abstract class SubtableLoaderBase
    {
        internal SubtableLoaderBase(BinaryReader binaryReader, ConfigurationTableTerminal loadedConfiguration)
        {
            Reader = binaryReader;
            Configuration = loadedConfiguration;
        }

        /// <summary>
        /// Load calls this once per item without moving the stream in between. Each call must
        /// therefore leave the reader exactly at the start of the next item.
        /// </summary>
        protected abstract object LoadItemDescription(ushort headerVersion);
        protected abstract ISubtable CreateDescriptionCollection();
        protected abstract bool IsSubtableVersionSupported(ushort headerVersion);

        internal BinaryReader Reader { get; }

        internal ConfigurationTableTerminal Configuration { get; }


        /// <summary>
        /// A null header yields an empty collection without touching the stream. An unsupported
        /// version throws NotSupportedException before the position is moved. Otherwise the stream
        /// is moved to DataOffset and DataItemsCount items are read in order. A count of zero still
        /// moves the position but returns an empty collection.
        /// </summary>
        internal ISubtable Load(ISubtableStreamHeader header)
        {
            var descriptionCollection = CreateDescriptionCollection();
            if (header == null)
            {
                return descriptionCollection;
            }

            if (!IsSubtableVersionSupported(header.Version))
            {
                throw new NotSupportedException();
            }

            Reader.BaseStream.Position = header.DataOffset;
            for (var i = 0; i < header.DataItemsCount; i++)
            {
                descriptionCollection.Add(LoadItemDescription(header.Version));
            }

            return descriptionCollection;
        }
    }
}

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Dictionary of name collections keyed by category.
    /// </summary>
    public class AllNamesCategories : Dictionary<NamesCategory, INameDescriptionCollection>, IAllNamesCategories
    {
        /// <summary>
        /// The new indexer returns null for an absent category instead of throwing
        /// KeyNotFoundException. It only hides the base indexer when called through this type; a
        /// reference typed as Dictionary still uses the throwing base version. The setter adds or
        /// replaces an entry.
        /// </summary>
        public new INameDescriptionCollection this[NamesCategory category]
        {
            get 
            {
                if (!ContainsKey(category))
                {
                    return null;
                }

                return base[category];

            }
            set { base[category] = value; }
        }

        /// <summary>
        /// Flattens every category into one sequence. Each stored collection must be non-null
        /// because SelectMany enumerates it. Null names inside a collection are dropped, and
        /// Distinct collapses a name held by several categories into one, using the names' own
        /// equality.
        /// </summary>
        public IEnumerable<IName> GetAllNames()
        {
            return Values.SelectMany(item => item).Where(name => name != null).Distinct();
        }
    }
}

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Name that also records a com object number, which is -1 when the caller does not supply one.
    /// </summary>
    public class CommandName : NameDescription
    {
        public CommandName(List<string> nameCollection, GetTerminalSettingsDelegate getTerminalSettingsDelegate, int comObjNumber = -1) : base(nameCollection, getTerminalSettingsDelegate)
        {
            ComObjNumber = comObjNumber;
        }

        public int ComObjNumber { get; set; }
    }
}

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Holds one string per language. The selected language index from the terminal settings picks
    /// which one Name returns.
    /// </summary>
    public class NameDescription : IName
    {
        private readonly List<string> _nameCollection;

        public NameDescription(List<string> nameCollection, GetTerminalSettingsDelegate getTerminalSettingsDelegate)
        {
            // The caller's list is stored by reference, so later changes to it are seen by Name
            // and NameCollection.
            _nameCollection = nameCollection;
            GetTerminalSettingsDelegate = getTerminalSettingsDelegate;
        }

        /// <summary>
        /// The index falls back to 0 when there is no delegate or it returns null settings.
        /// Example: SelectedLanguage 2 with three strings returns the third string. An index at or
        /// beyond the list count throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public string Name
        {
            get{
                var index = 0;
                if (GetTerminalSettingsDelegate != null)
                {
                    var settings = GetTerminalSettingsDelegate();
                    if (settings != null)
                    {
                        index = settings.SelectedLanguage;
                    }
                }
                return _nameCollection[index];
            }
        }

        /// <summary>
        /// Exposes the same mutable list the object reads from, not a copy.
        /// </summary>
        public IList<string> NameCollection
        {
            get { return _nameCollection; }
        }

        public GetTerminalSettingsDelegate GetTerminalSettingsDelegate { get; set; }
    }
}
namespace FenteVo.Controller.Configuration
{
    public class NameDescriptionCollection : List<IName>, INameDescriptionCollection
    {
    }
}

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Enforces a maximum item count for each name category listed in InitializeNamesChecks.
    /// Categories not listed are not checked.
    /// </summary>
    internal class NameDescriptionValidatorIL3 : IValidator
    {
        private readonly IConfigurationTerminal _configurationTable;
        private readonly Dictionary<NamesCategory, int> _checkedNamesList = new Dictionary<NamesCategory, int>();

        public NameDescriptionValidatorIL3(IConfigurationTerminal configurationTable)
        {
            _configurationTable = configurationTable;
            InitializeNamesChecks();
        }

        /// <summary>
        /// When the indexer gives null for a category, as AllNamesCategories does for an absent
        /// one, the null-conditional Count is null and the comparison is false, so that category
        /// passes. A count equal to the maximum passes. Example: 1024 Values names pass, while 1025
        /// throw ValidationException naming the category, its count and its limit. Only the first
        /// violation met in dictionary enumeration order is reported.
        /// </summary>
        public void CheckValidity()
        {
            var namesCategories = _configurationTable.AllNamesCategories;
            foreach (var pair in  _checkedNamesList)
            {
                var nameCollection= namesCategories[pair.Key];
                if (nameCollection?.Count > pair.Value)
                {
                    throw new ValidationException($"Items count in category {pair.Key} exceeds allowed maximum. Count : {namesCategories[pair.Key].Count}; Maximum : {pair.Value};");
                }
            }
        }

        /// <summary>
        /// Runs once from the constructor. Dictionary.Add throws ArgumentException on a repeated
        /// key, so each category may be listed only once here.
        /// </summary>
        private void InitializeNamesChecks()
        {
            _checkedNamesList.Add(NamesCategory.Screens, 64);
            _checkedNamesList.Add(NamesCategory.Values, 1024);
            _checkedNamesList.Add(NamesCategory.ValueStates, 64);
            _checkedNamesList.Add(NamesCategory.ValueStateNameIndexBySubtable, 64);
            _checkedNamesList.Add(NamesCategory.ValueStateSpecialNames, 64);
            _checkedNamesList.Add(NamesCategory.Parameters, 4096);
            _checkedNamesList.Add(NamesCategory.ParAliases, 30);
            _checkedNamesList.Add(NamesCategory.Commands, 2048);
            _checkedNamesList.Add(NamesCategory.PrefixBinVals, 2048);
            _checkedNamesList.Add(NamesCategory.DiagnosticsBits, 16);
            _checkedNamesList.Add(NamesCategory.Diagnostics, 8);
            _checkedNamesList.Add(NamesCategory.ValuesGroups, 512);
            _checkedNamesList.Add(NamesCategory.ParametersGroups, 512);
            _checkedNamesList.Add(NamesCategory.ParametersLimitsGroups, 512);
            _checkedNamesList.Add(NamesCategory.HistoryFields, 2048);
            _checkedNamesList.Add(NamesCategory.UnifiedNamesHeap, 65535);
            _checkedNamesList.Add(NamesCategory.ValuesOneTime, 2048);
            _checkedNamesList.Add(NamesCategory.History, 4);
            _checkedNamesList.Add(NamesCategory.ValuesTrends, 16);
            _checkedNamesList.Add(NamesCategory.Time, 64);
            _checkedNamesList.Add(NamesCategory.Date, 32);
            _checkedNamesList.Add(NamesCategory.ParametersGroupsStrings, 256);
            _checkedNamesList.Add(NamesCategory.AlarmList, 1024);
            _checkedNamesList.Add(NamesCategory.AlarmListSubtable, 256);
            _checkedNamesList.Add(NamesCategory.ValuesGroupsMasksTable, 1024);
            _checkedNamesList.Add(NamesCategory.ExtensionModules, 256);
            _checkedNamesList.Add(NamesCategory.Groups, 4096);
            _checkedNamesList.Add(NamesCategory.Engine, 1024);
            _checkedNamesList.Add(NamesCategory.ParametersLimits, 65535);
            _checkedNamesList.Add(NamesCategory.ScreenTemplates, 255);
        }

    }
}

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Resolves names by category and index and keeps a per-name count of outstanding references.
    /// Keys are compared with the default equality of the IName instances.
    /// </summary>
    public class NameReferencesManager
    {
        private readonly IAllNamesCategories _allNames;
        private readonly IDictionary<IName, int> _referencesTable = new Dictionary<IName, int>();

        public NameReferencesManager(IAllNamesCategories allNames)
        {
            _allNames = allNames;
        }

        /// <summary>
        /// Plain lookup that does not count a reference. It returns null for an absent category or
        /// an index outside 0..Count-1, so a negative index such as -1 gives null rather than
        /// throwing.
        /// </summary>
        public IName GetName(NamesCategory category, int nameIndex)
        {
            var collection = _allNames[category];
            if (collection != null)
            {
                return nameIndex >= 0 && nameIndex < collection.Count ? collection[nameIndex] : null;
            }

            return null;
        }

        /// <summary>
        /// Each successful call adds one reference and should be matched by one ReleaseReference.
        /// Example: two calls and one release leave a count of 1. A name that cannot be resolved is
        /// returned as null and not counted.
        /// </summary>
        public IName GetNameReference(NamesCategory category, int nameIndex)
        {
            var reference = GetName(category, nameIndex);
            if (reference == null)
            {
                return null;
            }

            return StoreNewReference(reference);
        }

        /// <summary>
        /// Names never referenced, or already fully released, report 0.
        /// </summary>
        public int GetReferencesCount(IName name)
        {
            if (_referencesTable.ContainsKey(name))
            {
                return _referencesTable[name];
            }

            return 0;
        }

        /// <summary>
        /// Decrements the count and removes the entry once it reaches zero, so GetReferencesCount
        /// then returns 0. Releasing an untracked name does nothing and never drives a count
        /// negative.
        /// </summary>
        public void ReleaseReference(IName name)
        {
            if (_referencesTable.ContainsKey(name))
            {
                _referencesTable[name]--;
                if (_referencesTable[name] <= 0)
                {
                    _referencesTable.Remove(name);
                }
            }
        }

        /// <summary>
        /// Adds the name with a count of 1 on first use, otherwise increments its count, and
        /// returns the same instance.
        /// </summary>
        private IName StoreNewReference(IName name)
        {
            if (_referencesTable.ContainsKey(name))
            {
                _referencesTable[name]++;
            }
            else
            {
                _referencesTable.Add(name, 1);
            }
            return name;
        }
    }
}
namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Links a force value to the source com object and the bit index that activates it.
    /// </summary>
    public class ForceValueItemDescription : IForceValueItemDescription
    {
        public int ActivatingBitIndex { get; set; }
        public IComObjectDescription Source { get; set; }
    }
}

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Setpoint description that adds access control, substitution links and optional force-value
    /// items to the common com object data.
    /// </summary>
    public class ParameterDescription : ComObjectDescription, IParameterDescription
    {
        /// <summary>
        /// Access level and latch live in one object that is exposed read-only and changed only
        /// through SetAccess.
        /// </summary>
        private readonly AccessDescription _access = new AccessDescription();
        private readonly HashSet<IParameterDescription> _substitutedParametersDescription = new HashSet<IParameterDescription>();

        public ParameterCategory Category { get; set; }
        public int AccessLevel
        {
            get { return _access.AccessLevel; }
        }

        public int SelectedLatch
        {
            get { return _access.SelectedLatch; }
        }

        public bool IsRestored { get; set; }

        public bool IsSynchronized { get; set; }
        public bool IsSubstituted { get; private set; }
        public int? SubstSwitchNumber { get; private set; }
        public IList<IParameterDescription> SubstSourceParametersDescription { get; private set; }

        /// <summary>
        /// True when this parameter substitutes at least one other parameter. This is independent
        /// of IsSubstituted, which tells whether this parameter is itself replaced by sources.
        /// </summary>
        public bool IsSubstitution
        {
            get { return SubstitutedParametersDescription.Any(); }
        }

        /// <summary>
        /// The HashSet ignores duplicate entries. Callers fill it directly because the returned set
        /// is mutable.
        /// </summary>
        public HashSet<IParameterDescription> SubstitutedParametersDescription
        {
            get { return _substitutedParametersDescription; }
        }

        public override CommunicationObjectType ObjectType
        {
            get { return CommunicationObjectType.Setpoint; }
        }

        public bool? IsAdvanced { get; set; }
        public bool IsForceEnabled { get; set; }
        public bool IsPeriphPar { get; set; }
        public byte[] DefaultValue { get; set; }
        public IList<IForceValueItemDescription> ForceValueItemsDescription { get; private set; }

        /// <summary>
        /// The one-argument form resets the latch to 0.
        /// </summary>
        public void SetAccess(int accessLevel)
        {
            SetAccess(accessLevel, 0);
        }

        public void SetAccess(int accessLevel, int selectedLatch)
        {
            _access.AccessLevel = accessLevel;
            _access.SelectedLatch = selectedLatch;
        }

        /// <summary>
        /// Sets all three substitution properties together. The source list is stored by reference,
        /// not copied.
        /// </summary>
        public void SetSubstituted(int substSwitchNumber, IList<IParameterDescription> sourceParameters)
        {
            IsSubstituted = true;
            SubstSwitchNumber = substSwitchNumber;
            SubstSourceParametersDescription = sourceParameters;
        }

        /// <summary>
        /// Clears all three substitution properties together so they never disagree.
        /// </summary>
        public void SetNotSubstituted()
        {
            IsSubstituted = false;
            SubstSwitchNumber = null;
            SubstSourceParametersDescription = null;
        }
        /// <summary>
        /// Null marks force values as unsupported for this parameter, while an empty list means
        /// supported with no items. The property is also null until one of these two methods runs.
        /// </summary>
        public void SetParameterForceValueItemsNotSupported()
        {
            ForceValueItemsDescription = null;
        }

        public void SetParameterForceValueItemsEmpty()
        {
            ForceValueItemsDescription = new List<IForceValueItemDescription>();
        }

        /// <summary>
        /// Requires SetParameterForceValueItemsEmpty to have run first, since adding to a null list
        /// throws NullReferenceException.
        /// </summary>
        public void AddParameterForceValueItem(ForceValueItemDescription forceValueItemDescription)
        {
            ForceValueItemsDescription.Add(forceValueItemDescription);
        }
    }
}
namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Mutable list of parameter descriptions belonging to the terminal part of a configuration
    /// table.
    /// </summary>
    public class ParameterDescriptionCollection : DescriptionCollection<ParameterDescription>
    {
        public ParameterDescriptionCollection(ConfigurationTableTerminal cfgTab)
            : base(cfgTab)
        {
        }

        /// <summary>
        /// Copies the item references one by one through Add, so the descriptions themselves are
        /// shared with the source sequence.
        /// </summary>
        public ParameterDescriptionCollection(ConfigurationTableTerminal cfgTab, IEnumerable<ParameterDescription> list)
            : base(cfgTab)
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }

        public override ConfigurationTablePart Part
        {
            get { return ConfigurationTablePart.TerminalPart; }
        }

        /// <summary>
        /// Total data length of all parameters. An empty collection gives 0.
        /// </summary>
        public int DataLength
        {
            get { return this.Sum(item => item.DataLength); }
        }

        /// <summary>
        /// Returns null when no parameter has the number. SingleOrDefault throws
        /// InvalidOperationException when two or more share it.
        /// </summary>
        public ParameterDescription FindComObject(int number)
        {
            return this.SingleOrDefault(item => item.Number == number);
        }

        /// <summary>
        /// Builds a new collection under the same parent holding only the matching descriptions.
        /// The descriptions are shared, not cloned.
        /// </summary>
        public ParameterDescriptionCollection GetParametersByCategory(ParameterCategory category)
        {
            return new ParameterDescriptionCollection((ConfigurationTableTerminal) Parent, this.Where(item => item.Category == category).ToList());
        }
    }
}
namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Read-only view over a ParameterDescriptionCollection. Search, length and filtering are
    /// delegated to the wrapped list.
    /// </summary>
    public class ParameterDescriptionCollectionReadOnly : DescriptionCollectionReadOnly<IParameterDescription>, IParameterDescriptionCollection, IDataLength
    {
        private readonly ParameterDescriptionCollection _baseList;

        public ParameterDescriptionCollectionReadOnly(ParameterDescriptionCollection baseList) : base(baseList.AsCovariant())
        {
            _baseList = baseList;
        }

        public int DataLength
        {
            get { return _baseList.DataLength; }
        }

        /// <summary>
        /// True when any parameter has IsAdvanced set to either true or false. Only null counts as
        /// unsupported.
        /// </summary>
        public bool SupportsAdvancedParameters
        {
            get { return this.Any(p => p.IsAdvanced.HasValue); }
        }

        /// <summary>
        /// True when any parameter carries a non-null default value byte array.
        /// </summary>
        public bool SupportsDefaultParameters
        {
            get { return this.Any(p => p.DefaultValue != null); }
        }

        public IParameterDescription FindComObject(int number)
        {
            return _baseList.FindComObject(number);
        }

        /// <summary>
        /// Filters the wrapped list and wraps the result in a new read-only view.
        /// </summary>
        public IParameterDescriptionCollection GetParametersByCategory(ParameterCategory category)
        {
            return new ParameterDescriptionCollectionReadOnly(_baseList.GetParametersByCategory(category));
        }
    }
}

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Exposes a list of ParameterDescriptionProxy items as IList&lt;IParameterDescription&gt;.
    /// Each interface member converts its argument with "as", so an item that is not a proxy turns
    /// into null.
    /// </summary>
    internal class ParameterDescriptionProxyCollection : List<ParameterDescriptionProxy>, IList<IParameterDescription>
    {
        public bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Assigning a description that is not a proxy stores null at that index.
        /// </summary>
        public new IParameterDescription this[int index]
        {
            get { return base[index]; }
            set => base[index] = value as ParameterDescriptionProxy;
        }

        public new IEnumerator<IParameterDescription> GetEnumerator()
        {
            return base.GetEnumerator();
        }

        /// <summary>
        /// Adding a description that is not a proxy appends a null entry.
        /// </summary>
        public void Add(IParameterDescription item)
        {
            base.Add(item as ParameterDescriptionProxy);
        }

        /// <summary>
        /// A description that is not a proxy is searched as null, so it matches only null entries.
        /// Remove and IndexOf behave the same way.
        /// </summary>
        public bool Contains(IParameterDescription item)
        {
            return base.Contains(item as ParameterDescriptionProxy);
        }

        /// <summary>
        /// Copies a snapshot array of the proxies into the target. This relies on array covariance
        /// from proxy to interface.
        /// </summary>
        public void CopyTo(IParameterDescription[] array, int arrayIndex)
        {
            base.ToArray().CopyTo(array, arrayIndex);
        }

        public bool Remove(IParameterDescription item)
        {
            return base.Remove(item as ParameterDescriptionProxy);
        }

        public int IndexOf(IParameterDescription item)
        {
            return base.IndexOf(item as ParameterDescriptionProxy);
        }

        public void Insert(int index, IParameterDescription item)
        {
            base.Insert(index, item as ParameterDescriptionProxy);
        }
    }
}
