/*
 * Names eight alarm list layouts; each Extended value equals its Standard counterpart plus one.
 */
namespace FenteVo.Controller.Common
{
    public enum AlarmListType
    {
        Standard = 0,
        Extended = 1,
        StandardUnified = 2,
        ExtendedUnified = 3,
        StandardUnifiedWithSource = 4,
        ExtendedUnifiedWithSource = 5,
        StandardUnifiedWithSourceAnd14BitNameIndex = 6,
        ExtendedUnifiedWithSourceAnd14BitNameIndex = 7
    }
}
