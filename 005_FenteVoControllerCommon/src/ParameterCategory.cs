/*
 * Two parameter categories, stored as the values 0 and 1.
 */
namespace FenteVo.Controller.Common
{
    public enum ParameterCategory
    {
        P = 0,
        R = 1
    }
}
