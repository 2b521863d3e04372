/*
 * Holds one numeric limit, taken either from a constant in the limit description or by decoding
 * the limit's raw bytes. It compares values against that limit after rounding both to the limited
 * object's decimal places.
 */
using System;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using Decimal = FenteVo.Controller.DataTypes.Decimal;

namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	public class NumberComObjectLimitData
	{
		/// <summary>
		/// These belong to the value being limited, not to the limit object itself. They drive the
		/// rounding in CompareWithSourceValue and the formatting in ToString.
		/// </summary>
		readonly int _sourceDecimalPlaces;
		readonly string _sourceFormatString;

		/// <summary>
		/// Gets the limit value.
		/// </summary>
		public double Value { get; }

		internal NumberComObjectLimitData(IComObjectLimit limitDescription, byte[] rawData, bool isExpandedLimits, int sourceDecimalPlaces, string sourceFormatString)
		{
			_sourceDecimalPlaces = sourceDecimalPlaces;
			_sourceFormatString = sourceFormatString;

			Value = GetValue(limitDescription, rawData, isExpandedLimits);
		}

		double GetValue(IComObjectLimit limitDescription, byte[] rawData, bool isExpandedLimits)
		{
			// A constant limit is stored unscaled. With 2 decimal places, a constant of 1234
			// becomes 12.34, and expanded limits multiply that by 1000, giving 12340. Without a
			// constant, the raw bytes are decoded through the limit object's own data type, and
			// the cast requires that type to be Decimal.
			if (limitDescription.ConstValue != null)
			{
				double value = limitDescription.ConstValue.Value * Math.Pow(10, -_sourceDecimalPlaces);
				if (isExpandedLimits)
					value *= 1000;
				return value;
			}

			var limitComObjectDataType = (Decimal)limitDescription.ComObject.CreateDataType();
			limitComObjectDataType.ReadParameter(rawData);
			return limitComObjectDataType.ToDouble();
		}

		public override string ToString() => Value.ToString(_sourceFormatString);

		/// <summary>
		/// Compares <paramref name="sourceValue"/> with <see cref="Value"/> with respect to number of decimal places
		/// based on control unit's setting.
		/// </summary>
		/// <param name="sourceValue">unscaled value</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="sourceValue"/></exception>
		public LimitComparisonResult CompareWithSourceValue(double sourceValue)
		{
			if (double.IsNaN(sourceValue))
				throw new ArgumentOutOfRangeException(nameof(sourceValue));

			// Rounding both sides first means that at 2 decimal places, 12.344 against a limit of
			// 12.34 counts as on the limit rather than above it.
			double decimalRoundedSource = Math.Round(sourceValue, _sourceDecimalPlaces);
			double decimalRoundedLimit = Math.Round(Value, _sourceDecimalPlaces);

			if (decimalRoundedSource < decimalRoundedLimit)
				return LimitComparisonResult.ValueIsBelowLimit;
			if (decimalRoundedSource == decimalRoundedLimit)
				return LimitComparisonResult.ValueIsOnLimit;
			return LimitComparisonResult.ValueIsAboveLimit;
		}
	}
}
