/*
 * Conversion groups numbered from 0, with None as -1 for no group.
 */
namespace FenteVo.Communication.DataContracts
{
    public enum ControllerConversionGroupType : int
    {
        None = -1,
        SItoUS = 0,
        PowerFormat = 1,
    }
}
