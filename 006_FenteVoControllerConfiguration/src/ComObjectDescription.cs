/*
 * Describes the communication objects of a loaded configuration table: their type, data layout in
 * the block objects, limits, unit conversion and list items. ComObjectDescription is filled
 * through its setter methods. A limit that refers to a setpoint holds a ComObjectDescriptionProxy,
 * which finds the real description by index through a lookup delegate on every access, so a limit
 * can be created from an index alone. The parameter interfaces add substitution, forcing and
 * access data on top of the common description.
 */
using System.Collections.Generic;
using FenteVo.Controller.Common;
using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Configuration
{
    /// <summary>
    /// Value and Setpoint are pinned to 0 and 1; Command and Statistic follow as 2 and 3.
    /// </summary>
    public enum CommunicationObjectType
    {
        Value = 0,
        Setpoint = 1,
        Command,
        Statistic
    }

    /// <summary>
    /// A value or setpoint of the configuration; its name is the description's name.
    /// </summary>
    /// <summary>
    /// The low and high limits of a value or setpoint.
    /// </summary>
    public interface IComObjectLimits
    {
        IComObjectLimit LowLimit { get; }
        IComObjectLimit HighLimit { get; }
        bool IsExpandedLimits { get; }
        /// <summary>
        /// ComObjectDescription reports HasLimits only when both limits are present, and leaves a
        /// limit null when no value is given for it.
        /// </summary>
        bool HasLimits { get; }
    }

    public interface IComObjectDescription : IName, IComObjectLimits
    {
        /// <summary>
        /// RefreshValuesOrParameters casts this number to the CommunicationObject that keys the
        /// buffered data.
        /// </summary>
        int Number { get; }
        CommunicationObjectType ObjectType { get; }
        DataTypeIdentifier DataTypeIdentifier { get; }
        /// <summary>
        /// Byte count of the data. SetDataType gives a domain type 0, since it has no fixed length.
        /// </summary>
        int DataLength { get; }
        int DataIndex { get; }
        /// <summary>
        /// Byte offset of this object's data inside its category block object, where
        /// RefreshValuesOrParameters slices it out.
        /// </summary>
        int DataIndexInCategory { get; }
        int DecimalPlaces { get; }
        IName NameDescription { get; }
        IName Dimension { get; }
        IList<IName> StringListItems { get; }
        ConversionGroupType ConversionGroup { get; }
        /// <summary>
        /// SetConversionInfo sets this together with the group and format, and SetNoConversion
        /// clears all of them.
        /// </summary>
        int? ConversionSwitchIndex { get; }
        int? ConversionSwitchInternalValue { get; }
        IComObjectFormatSwitchDescription FormatSwitchDescription { get; }

        /// <summary>
        /// True when the value is an index into its list of names.
        /// </summary>
        bool DataTypeIsNameIndex { get; }

        /// <summary>
        /// The description itself; through a proxy, the description it stands for.
        /// </summary>
        IComObjectDescription ComObject { get; }
    }

    /// <summary>
    /// A low or high limit: a constant, or the setpoint that holds it; a name when it is shown as text.
    /// </summary>
    public interface IComObjectLimit
    {
        int? ConstValue { get; }
        IName NameDescription { get; }
        IComObjectDescription ComObject { get; }
    }

    public class ComObjectLimit : IComObjectLimit
    {
        private readonly IComObjectDescription _comObject;

        /// <summary>
        /// The value is the constant itself when isVariable is false; otherwise it is the index
        /// that findParameterByIndex resolves to a setpoint.
        /// </summary>
        public ComObjectLimit(int value, bool isVariable, IName nameDescription, GetRealComObjectDelegate findParameterByIndex)
        {
            // Exactly one of the two is set. For example, (5, true) yields a proxy for index 5 and
            // no constant, while (5, false) yields the constant 5 and no proxy.
            ConstValue = isVariable ? (int?)null : value;
            _comObject = isVariable ? new ComObjectDescriptionProxy(findParameterByIndex, value) : null;
            NameDescription = nameDescription;
        }

        public int? ConstValue { get; }
        public IName NameDescription { get; }
        /// <summary>
        /// Returns the resolved description, not the proxy. It is null for a constant limit or when
        /// the proxy has no lookup delegate.
        /// </summary>
        public IComObjectDescription ComObject => _comObject?.ComObject;
    }

    public abstract class ComObjectDescription : IComObjectDescription
    {
        /// <summary>
        /// Starts as an empty list, so StringListItems is not null before SetStringListItems
        /// replaces it.
        /// </summary>
        private IList<IName> _stringListItems = new List<IName>();

        public int Number { get; set; }
        public abstract CommunicationObjectType ObjectType { get; }
        public DataTypeIdentifier DataTypeIdentifier { get; private set; }
        public int DataLength { get; private set; }
        public int DataIndex { get; set; }
        public int DataIndexInCategory { get; set; }
        public int DecimalPlaces { get; private set; }
        public IName NameDescription { get; set; }
        public IName Dimension { get; private set; }
        public IComObjectLimit LowLimit { get; private set; }
        public IComObjectLimit HighLimit { get; private set; }
        public bool IsExpandedLimits { get; set; }
        public bool HasLimits => LowLimit != null && HighLimit != null;
        public IList<IName> StringListItems => _stringListItems;
        /// <summary>
        /// Starts at None, the same state that SetNoConversion restores.
        /// </summary>
        public ConversionGroupType ConversionGroup { get; private set; } = ConversionGroupType.None;
        public int? ConversionSwitchIndex { get; private set; }
        public int? ConversionSwitchInternalValue { get; private set; }
        public IComObjectFormatSwitchDescription FormatSwitchDescription { get; private set; }
        /// <summary>
        /// Only the StringList type counts as a name index. SetDataType picks it for the string
        /// list flag when the domain flag is not set, or for the matching type code.
        /// </summary>
        public bool DataTypeIsNameIndex => DataTypeIdentifier == DataTypeIdentifier.StringList;
        /// <summary>
        /// A real description returns itself, so callers can read ComObject the same way from
        /// descriptions and proxies.
        /// </summary>
        public IComObjectDescription ComObject => this;

        /// <summary>
        /// Null when no name description is set.
        /// </summary>
        public string Name => NameDescription?.Name;
        public IList<string> NameCollection => NameDescription?.NameCollection;

        /// <summary>
        /// Sets the data type from the table's type code; a domain or string list flag overrides the code.
        /// </summary>
        public void SetDataType(byte dataType, int decimalPlaces, bool isDomain, bool isStrList)
        {
            // Domain wins over the string list flag, which wins over the code. For example,
            // isDomain false and isStrList true give StringList whatever dataType holds.
            DataTypeIdentifier = isDomain ? DataTypeIdentifier.Domain : isStrList ? DataTypeIdentifier.StringList : (DataTypeIdentifier)dataType;
            // A domain gets 0, and every other type takes its length from DataTypeDescription.
            DataLength = DataTypeIdentifier == DataTypeIdentifier.Domain ? 0 : DataTypeDescription.DataTypeLength(DataTypeIdentifier);
            DecimalPlaces = decimalPlaces;
        }

        public void SetDimensionName(IName dimension)
        {
            Dimension = dimension;
        }

        /// <summary>
        /// A null value clears the limit, which makes HasLimits false.
        /// </summary>
        public void SetLowLimit(int? value, bool isVariable, IName nameDescription, GetRealComObjectDelegate findParameterByIndex)
        {
            LowLimit = value == null ? null : new ComObjectLimit(value.Value, isVariable, nameDescription, findParameterByIndex);
        }

        public void SetHighLimit(int? value, bool isVariable, IName nameDescription, GetRealComObjectDelegate findParameterByIndex)
        {
            HighLimit = value == null ? null : new ComObjectLimit(value.Value, isVariable, nameDescription, findParameterByIndex);
        }

        public void SetStringListItems(NameDescriptionCollection items)
        {
            _stringListItems = items;
        }

        /// <summary>
        /// Resets all four conversion members together, so none keeps a value from an earlier
        /// SetConversionInfo.
        /// </summary>
        public void SetNoConversion()
        {
            ConversionGroup = ConversionGroupType.None;
            ConversionSwitchIndex = null;
            ConversionSwitchInternalValue = null;
            FormatSwitchDescription = null;
        }

        /// <summary>
        /// GetConversionSettings compares a switch value with ConversionSwitchInternalValue: equal
        /// picks the basic dimension and decimal places of this format, different picks the
        /// alternative ones.
        /// </summary>
        public void SetConversionInfo(ConversionGroupType conversionGroup, int switchIndex, int internalValue, ComObjectFormatSwitchDescription formatSwitchDescription)
        {
            ConversionGroup = conversionGroup;
            ConversionSwitchIndex = switchIndex;
            ConversionSwitchInternalValue = internalValue;
            FormatSwitchDescription = formatSwitchDescription;
        }
    }

    /// <summary>
    /// Stands for the description that a lookup finds by index once the table is loaded.
    /// </summary>
    public class ComObjectDescriptionProxy : IComObjectDescription
    {
        /// <summary>
        /// Kept instead of the description itself, so each access runs the lookup again and sees
        /// the description present at that time.
        /// </summary>
        private readonly GetRealComObjectDelegate _getRealComObjectDelegate;

        public ComObjectDescriptionProxy(GetRealComObjectDelegate getRealComObjectDelegate, int comObjectIndex)
        {
            _getRealComObjectDelegate = getRealComObjectDelegate;
            ComObjectIndex = comObjectIndex;
        }

        public int ComObjectIndex { get; }

        /// <summary>
        /// Null when no delegate was given.
        /// </summary>
        public IComObjectDescription ComObject => _getRealComObjectDelegate?.Invoke(ComObjectIndex);

        /// <summary>
        /// Each member below forwards to the looked-up description, so each read runs the lookup
        /// once more.
        /// </summary>
        public int Number => ComObject.Number;
        public CommunicationObjectType ObjectType => ComObject.ObjectType;
        public DataTypeIdentifier DataTypeIdentifier => ComObject.DataTypeIdentifier;
        public int DataLength => ComObject.DataLength;
        public int DataIndex => ComObject.DataIndex;
        public int DataIndexInCategory => ComObject.DataIndexInCategory;
        public int DecimalPlaces => ComObject.DecimalPlaces;
        public IName NameDescription => ComObject.NameDescription;
        public IName Dimension => ComObject.Dimension;
        public IComObjectLimit LowLimit => ComObject.LowLimit;
        public IComObjectLimit HighLimit => ComObject.HighLimit;
        public bool IsExpandedLimits => ComObject.IsExpandedLimits;
        public bool HasLimits => ComObject.HasLimits;
        public IList<IName> StringListItems => ComObject.StringListItems;
        public ConversionGroupType ConversionGroup => ComObject.ConversionGroup;
        public int? ConversionSwitchIndex => ComObject.ConversionSwitchIndex;
        public int? ConversionSwitchInternalValue => ComObject.ConversionSwitchInternalValue;
        public IComObjectFormatSwitchDescription FormatSwitchDescription => ComObject.FormatSwitchDescription;
        public bool DataTypeIsNameIndex => ComObject.DataTypeIsNameIndex;
        public string Name => ComObject.Name;
        public IList<string> NameCollection => ComObject.NameCollection;
    }

    public interface ISubstitutableParameterDescription
    {
        bool IsSubstituted { get; }
        int? SubstSwitchNumber { get; }
        IList<IParameterDescription> SubstSourceParametersDescription { get; }
    }

    public interface ISubstitutionOfParameterDescription
    {
        bool IsSubstitution { get; }
        HashSet<IParameterDescription> SubstitutedParametersDescription { get; }
    }

    public interface IForceValueTargetDescription
    {
        IList<IForceValueItemDescription> ForceValueItemsDescription { get; }
    }

    /// <summary>
    /// A value or setpoint whose bit forces this setpoint to another value.
    /// </summary>
    public interface IForceValueItemDescription
    {
        int ActivatingBitIndex { get; }
        IComObjectDescription Source { get; }
    }

    /// <summary>
    /// A setpoint or command that needs an access level (or, by user name, an access group) to be written.
    /// </summary>
    public interface IAccessRequired
    {
        int AccessLevel { get; }
    }

    /// <summary>
    /// Combines the common description with substitution, forcing and access data, so one parameter
    /// object answers for all of them.
    /// </summary>
    public interface IParameterDescription : IComObjectDescription, ISubstitutableParameterDescription, ISubstitutionOfParameterDescription, IForceValueTargetDescription, IAccessRequired
    {
        ParameterCategory Category { get; }
        int SelectedLatch { get; }
        bool IsRestored { get; }
        bool IsSynchronized { get; }
        bool? IsAdvanced { get; }
        byte[] DefaultValue { get; }
    }

    /// <summary>
    /// GetParametersByCategory returns a collection of the same kind, narrowed to one category.
    /// </summary>
    public interface IParameterDescriptionCollection : IComObjectDescriptionCollection<IParameterDescription>, IDataLength
    {
        bool SupportsAdvancedParameters { get; }
        bool SupportsDefaultParameters { get; }
        IParameterDescriptionCollection GetParametersByCategory(ParameterCategory category);
    }
}
