using System;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using Decimal = FenteVo.Controller.DataTypes.Decimal;

namespace FenteVo.Communication.ConnectionManager.ComObjectDataObjects
{
	/// <summary>
	/// Provider for the simple floating point controller decimal data.
	/// </summary>
	public class NumberComObjectData : ComObjectData<double>
	{
		/// <summary>
		/// Parsing from string is allowed exactly when the object is settable.
		/// </summary>
		public override bool CanBeSetByString => CanBeSet;

		/// <summary>
		/// Gets number of decimal places required for the scaling.
		/// </summary>
		public int DecimalPlaces { get; }
		/// <summary>
		/// Gets format string containing number of decimal places as floating point (like "F1").
		/// </summary>
		public string FormatString { get; }

		/// <summary>
		/// Gets low and high limits or <c>null</c> if the object has no limits.
		/// </summary>
		public NumberComObjectLimitsData Limits { get; }

		/// <summary>
		/// Value, decimal places and format all come from the same source, so the limits are shown
		/// and rounded with the value's own precision.
		/// </summary>
		internal NumberComObjectData(Decimal source,
		                            IComObjectLimits limitsDescription,
		                            byte[] lowLimitRawData,
		                            byte[] highLimitRawData) : base(source)
		{
			Value = source.ToDouble();
			DecimalPlaces = source.DecimalPlaces;
			FormatString = source.GetFormatString();

			// Limits stays null when the description has none, so callers must check for null.
			if (limitsDescription.HasLimits)
			{
				Limits = new NumberComObjectLimitsData(limitsDescription,
				                                       lowLimitRawData,
				                                       highLimitRawData,
				                                       DecimalPlaces,
				                                       FormatString);
			}
		}

		/// <summary>
		/// double.Parse uses the current culture, so a decimal separator like "1,5" depends on the
		/// thread culture.
		/// </summary>
		protected override double ParseValueToSet(string valueToSet) => double.Parse(valueToSet);

		public override string ToString() => Value.ToString(FormatString);
	}
}
