/*
 * Lists conversion kinds, numbered consecutively from zero in declared order.
 */
namespace FenteVo.NanoEdit.Configuration
{
    public enum DimensitonConvertType
    {
        C2F = 0,
        F2C = 1,
        bar2psi = 2,
        psi2bar = 3,
        multiply = 4,
        divide = 5,
        add = 6,
        subtract = 7,
    };
}
