/*
 * Converts temperatures between Celsius and Fahrenheit and pressures between bar and psi in
 * decimal arithmetic.
 */
namespace FenteVo.NanoEdit.Configuration
{
    /// <summary>
    /// Contains methods to convert different units
    /// </summary>
    public class UnitConverter
    {

        public static decimal CelsiusToFahrenheit(decimal celsius)
        {
            // Multiplying before dividing keeps whole degrees exact: 100 gives 900, then 180, then
            // 212.
            return celsius * 9 / 5 + 32;
        }

        public static decimal FahrenheitToCelsius(decimal fahrenheit)
        {
            return (fahrenheit - 32) * 5 / 9;
        }

        public static decimal BarToPsi(decimal bar)
        {
            return bar * BarInPsi;
        }

        public static decimal PsiToBar(decimal psi)
        {
            return psi / BarInPsi;
        }

        public const decimal BarInPsi = 14.5037738m;

    }
}
