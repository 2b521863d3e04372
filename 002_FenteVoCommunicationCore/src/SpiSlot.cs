/*
 * Selects SPI slot A, B, both, or none defined.
 */
namespace FenteVo.Communication.Core
{
    public enum SpiSlot
    {
        NotDefined,
        A,
        B,
        AB
    }
}
