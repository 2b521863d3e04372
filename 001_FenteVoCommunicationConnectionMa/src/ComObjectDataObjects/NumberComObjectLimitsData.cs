/*
 * Builds a low and a high limit from the same description and source scaling, and classifies a
 * value against both. The low limit is checked first, and the high limit only when the value is
 * strictly above the low one. The result is outside, on the low limit, inside, or on the high
 * limit.
 */
using System;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using FenteVo.Cooperation;

namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	public class NumberComObjectLimitsData
	{
		public NumberComObjectLimitData LowLimit { get; }
		public NumberComObjectLimitData HighLimit { get; }

		internal NumberComObjectLimitsData(IComObjectLimits limitsDescription,
		                                   byte[] lowLimitRawData, byte[] highLimitRawData,
		                                   int sourceDecimalPlaces, string sourceFormatString)
		{
			// Both limits share the IsExpandedLimits flag, the decimal places and the format
			// string, so constant limits on both sides are scaled the same way.
			LowLimit = new NumberComObjectLimitData(limitsDescription.LowLimit, lowLimitRawData, limitsDescription.IsExpandedLimits, sourceDecimalPlaces, sourceFormatString);
			HighLimit = new NumberComObjectLimitData(limitsDescription.HighLimit, highLimitRawData, limitsDescription.IsExpandedLimits, sourceDecimalPlaces, sourceFormatString);
		}

		/// <summary>
		/// Compares <paramref name="sourceValue"/> with <see cref="LowLimit"/> and <see cref="HighLimit"/> with respect to number of decimal places
		/// based on control unit's setting.
		/// </summary>
		/// <param name="sourceValue">unscaled value</param>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="sourceValue"/></exception>
		public LimitsComparisonResult CompareWithSourceValue(double sourceValue)
		{
			if (double.IsNaN(sourceValue))
				throw new ArgumentOutOfRangeException(nameof(sourceValue));

			// Trace with low 10.0 and high 20.0 at one decimal place. 9.96 rounds to 10.0 and is
			// on the low limit. 15 is above low and below high, so it is inside. 20.04 rounds to
			// 20.0 and is on the high limit. 25 is above both, so it is outside.
			LimitComparisonResult lowLimitComparison = LowLimit.CompareWithSourceValue(sourceValue);
			switch (lowLimitComparison)
			{
				case LimitComparisonResult.ValueIsBelowLimit:
					return LimitsComparisonResult.ValueIsOutsideLimits;
				case LimitComparisonResult.ValueIsOnLimit:
					return LimitsComparisonResult.ValueIsOnLowLimit;
				case LimitComparisonResult.ValueIsAboveLimit:
					LimitComparisonResult highLimitComparison = HighLimit.CompareWithSourceValue(sourceValue);
					switch (highLimitComparison)
					{
						case LimitComparisonResult.ValueIsBelowLimit:
							return LimitsComparisonResult.ValueIsInsideLimits;
						case LimitComparisonResult.ValueIsOnLimit:
							return LimitsComparisonResult.ValueIsOnHighLimit;
						case LimitComparisonResult.ValueIsAboveLimit:
							return LimitsComparisonResult.ValueIsOutsideLimits;
						// The default branches throw only for values beyond the three known
						// comparison results.
						default:
							throw new UnexpectedEnumValueException(highLimitComparison);
					}
				default:
					throw new UnexpectedEnumValueException(lowLimitComparison);
			}
		}
	}
}
