using System;
using System.Xml;

namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Holds convertion information from a dimension to another one
    /// </summary>
    public class DimensionConvertItem
    {

        /// <summary>
        /// Reads one Conversion element. From, To and Type are required, and a missing or unknown
        /// one throws. Const and ResolutionFirst fall back to 1 and false when they are absent or
        /// unparsable.
        /// </summary>
        public void LoadFromXml(XmlNode node)
        {
            From = node.Attributes["From"].Value;
            To = node.Attributes["To"].Value;
            Type=(DimensitonConvertType)Enum.Parse(typeof(DimensitonConvertType),node.Attributes["Type"].Value);
            try
            {
                Const = XmlConvert.ToDecimal(node.Attributes["Const"].Value);
            }
            catch
            {
                // With 1 as the constant, multiply and divide leave the value unchanged,
                // and add and subtract shift it by 1.
                Const=1;
            }
            try
            {
                ResolutionFirst = XmlConvert.ToBoolean(node.Attributes["ResolutionFirst"].Value);
            }
            catch
            {
                ResolutionFirst = false;
            }
        }

        /// <summary>
        /// Applies the conversion to an already scaled decimal. An unrecognised Type returns the
        /// input unchanged.
        /// </summary>
        public decimal Convert(decimal value)
        {
            switch (Type)
            {
                case DimensitonConvertType.C2F:
                    return UnitConverter.CelsiusToFahrenheit(value);
                case DimensitonConvertType.F2C:
                    return UnitConverter.FahrenheitToCelsius(value);
                case DimensitonConvertType.bar2psi:
                    return UnitConverter.BarToPsi(value);
                case DimensitonConvertType.psi2bar:
                    return UnitConverter.PsiToBar(value);
                case DimensitonConvertType.multiply:
                    return Const * value;
                case DimensitonConvertType.divide:
                    // Divides the value by the constant, the inverse of multiply. For Const 4 and
                    // value 100 the result is 25. A zero constant throws DivideByZeroException.
                    return value / Const;
                case DimensitonConvertType.add:
                    return value + Const;
                case DimensitonConvertType.subtract:
                    return value - Const;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Gets or sets the string describing the dimension to convert from
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// Gets or sets the string describing the dimension to convert to
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// Gets or sets the type of conversion
        /// </summary>
        public DimensitonConvertType Type { get; set; }

        /// <summary>
        /// Gets or sets the constant used in some conversions
        /// </summary>
        public decimal Const { get; set; }

        /// <summary>
        /// When true, the caller changes decimal places before applying Convert. When false,
        /// Convert runs first.
        /// </summary>
        public bool ResolutionFirst { get; set; }
    }
}
