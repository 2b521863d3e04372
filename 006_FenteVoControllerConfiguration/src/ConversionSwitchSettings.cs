using System.Collections.Generic;

namespace FenteVo.Controller.Configuration
{
    public enum ConversionGroupType
    {
        None = -1,
        SItoUS = 0,
        PowerFormat = 1,
        Units = 2
    }

    public enum ConversionFunctionType
    {
        None = -1,
        ConvertDegCToDegF = 0,
        ConvertBarToPsi = 1,
        ConvertLphToGph = 2,
        ConvertkWToDeckW = 3,
        ConvertLiterToGallon = 4,
        ConvertKmToMile = 5
    }

    /// <summary>
    /// The selected alternative of each conversion group (e.g. SI or US units) of the table.
    /// </summary>
    public interface IConversionSwitchSettings
    {
        int? GetConversionGroupCurrentValue(ConversionGroupType conversionGroup);
    }

    public class ConversionSwitchSettings : IConversionSwitchSettings
    {
        private readonly Dictionary<ConversionGroupType, int> _values = new Dictionary<ConversionGroupType, int>();

        public void SetConversionGroupCurrentValue(ConversionGroupType conversionGroup, int value)
        {
            _values[conversionGroup] = value;
        }

        /// <summary>
        /// Null for a group the table does not set.
        /// </summary>
        public int? GetConversionGroupCurrentValue(ConversionGroupType conversionGroup) =>
            _values.TryGetValue(conversionGroup, out var value) ? value : (int?)null;
    }

    public interface IComObjectFormatSwitchDescription
    {
        ConversionFunctionType ConversionFunction { get; }
        int DecimalPlaces { get; }
        int DecimalPlacesAlternative { get; }
        IName Dimension { get; }
        IName DimensionAlternative { get; }
    }

    /// <summary>
    /// How a value or setpoint is shown in the basic and the alternative form of its conversion group.
    /// </summary>
    public class ComObjectFormatSwitchDescription : IComObjectFormatSwitchDescription
    {
        public ConversionFunctionType ConversionFunction { get; set; }
        public int DecimalPlaces { get; set; }
        public int DecimalPlacesAlternative { get; set; }
        public IName Dimension { get; set; }
        public IName DimensionAlternative { get; set; }
    }

    public class ComObjectFormatSwitchDescriptionCollection : DescriptionCollection<ComObjectFormatSwitchDescription>
    {
        public ComObjectFormatSwitchDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }
}
