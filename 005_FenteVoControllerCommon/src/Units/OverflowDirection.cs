/*
 * Tells whether a value went above or below its range.
 */
namespace FenteVo.Controller.Common.Units
{
    public enum OverflowDirection
    {
        Over,
        Under
    }
}
