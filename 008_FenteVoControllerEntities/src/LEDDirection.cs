/*
 * Byte-backed LED direction; None is 0, so it is the default.
 */
namespace FenteVo.Controller.Entities
{
    public enum LEDDirection : byte
    {
        None = 0,
        Left = 1,
        Right = 2,
        MiddleOnly = 3,
        Both = 4,
    }
}
