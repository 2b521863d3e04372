using System;
using FenteVo.Controller.Common.Units;
using FenteVo.Controller.DataTypes;

namespace FenteVo.Controller.Configuration
{
    public static class ComObjectDescriptionExtensions
    {
        /// <summary>
        /// The index of the given type; a state index is null for a setpoint and for a value without a state.
        /// </summary>
        public static int? GetDataIndex(this IComObjectDescription description, CommunicationObjectDataIndexType indexType)
        {
            switch (indexType)
            {
                case CommunicationObjectDataIndexType.DataIndex:
                    return description.DataIndex;
                case CommunicationObjectDataIndexType.DataIndexInCategory:
                    return description.DataIndexInCategory;
                case CommunicationObjectDataIndexType.StateIndex:
                    return (description as IValueDescription)?.StateIndex;
                case CommunicationObjectDataIndexType.StateIndexInCategory:
                    return (description as IValueDescription)?.StateIndexInCategory;
                default:
                    throw new ArgumentOutOfRangeException(nameof(indexType), indexType, null);
            }
        }

        public static DataType CreateDataType(this IComObjectDescription description) =>
            DataType.CreateInstance(description.DataTypeIdentifier, (byte)description.DecimalPlaces, description.DataLength);

        /// <summary>
        /// Conversion of the object's data from the form of its own switch value (basic dimension and decimal
        /// places) to the form that <paramref name="conversionSwitchValue"/> selects.
        /// </summary>
        public static ConversionSettings GetConversionSettings(this IComObjectDescription description, int? conversionSwitchValue)
        {
            var format = description.FormatSwitchDescription;
            var isAlternative = conversionSwitchValue != description.ConversionSwitchInternalValue;
            return new ConversionSettings
            {
                From = ConversionSettings.DetectUnit(format.Dimension.Name),
                FromDecimalPlaces = format.DecimalPlaces,
                To = ConversionSettings.DetectUnit((isAlternative ? format.DimensionAlternative : format.Dimension).Name),
                ToDecimalPlaces = isAlternative ? format.DecimalPlacesAlternative : format.DecimalPlaces,
                DataSize = description.DataLength,
                IsSigned = DataTypeDescription.IsSignedDataType(description.DataTypeIdentifier)
            };
        }
    }
}
