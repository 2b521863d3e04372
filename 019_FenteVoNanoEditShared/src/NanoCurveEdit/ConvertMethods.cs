/*
 * Converts between fractional values and integers scaled by a power of ten. To get the integer,
 * the value is multiplied by ten to the number of decimal places; to get the value back, the
 * integer is divided by the same power. Every conversion gets that power from Power, which first
 * clamps the count.
 */
using System.Linq;

namespace FenteVo.NanoEdit.Shared.NanoCurveEdit
{
	internal static class ConvertMethods
	{
		public static int Power(byte DecimalPlaces)
		{
			DecimalPlaces = CheckDecimalPlaces(DecimalPlaces);
			return decade[DecimalPlaces];
		}

		private static byte CheckDecimalPlaces(byte DecimalPlaces)
		{
			// Counts of 6 or more are clamped to 5, so asking for 8 places scales by 100000.
			if (DecimalPlaces >= decade.Count())
				DecimalPlaces = (byte) (decade.Count() - 1);
			return DecimalPlaces;
		}

		public static int DecimalToInt32(decimal Value, byte DecimalPlaces)
		{
			// Convert.ToInt32 rounds to nearest, ties to even, so 1.235 with 2 places becomes
			// 123.5 and is stored as 124. Results outside the int range throw OverflowException.
			return System.Convert.ToInt32(Value * Power(DecimalPlaces));
		}

		public static uint DecimalToUInt32(decimal Value, byte DecimalPlaces)
		{
			// A scaled value that rounds to below zero throws OverflowException.
			return System.Convert.ToUInt32(Value * Power(DecimalPlaces));
		}

		public static int DoubleToInt32(double Value, byte DecimalPlaces)
		{
			return System.Convert.ToInt32(Value * Power(DecimalPlaces));
		}

		public static uint DoubleToUInt32(double Value, byte DecimalPlaces)
		{
			return System.Convert.ToUInt32(Value * Power(DecimalPlaces));
		}

		public static decimal Int32ToDecimal(int Value, byte DecimalPlaces)
		{
			// With 2 places, 1235 becomes 12.35.
			return System.Convert.ToDecimal(Value) / Power(DecimalPlaces);
		}

		public static decimal UInt32ToDecimal(uint Value, byte DecimalPlaces)
		{
			return System.Convert.ToDecimal(Value) / Power(DecimalPlaces);
		}

		public static double Int32ToDouble(int Value, byte DecimalPlaces)
		{
			return System.Convert.ToDouble(Value) / Power(DecimalPlaces);
		}

		public static double UInt32ToDouble(uint Value, byte DecimalPlaces)
		{
			return System.Convert.ToDouble(Value) / Power(DecimalPlaces);
		}

		/// <summary>
		/// Entry i holds ten to the power i.
		/// </summary>
		private static int[] decade = { 1, 10, 100, 1000, 10000, 100000 };
	}
}
