/*
 * LED colors numbered 0 to 3; Red is the default zero.
 */
namespace FenteVo.Controller.Entities
{
    public enum LEDColor
    {
        Red = 0,
        Yellow = 1,
        Green = 2,
        Black = 3,

    }
}
