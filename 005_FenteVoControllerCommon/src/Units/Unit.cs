/*
 * Units that DetectUnit recognises, in metric and imperial pairs with the metric unit first.
 */
namespace FenteVo.Controller.Common.Units
{
    public enum Unit
    {
        Bar,
        PoundPerSquareInch,
        Celsius,
        Fahrenheit,
        Liter,
        Gallon,
        LiterPerHour,
        GallonPerHour,
        Kilometer, 
        Mile,
        Meter,
        Foot
    }
}
