/*
 * Byte-sized identifiers for supported controller models, with explicit codes 11 and 12.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public enum SupportedControllerIdentifier : byte
    {
        InteliNano = 11,
        IdNano = 12
    }
}
