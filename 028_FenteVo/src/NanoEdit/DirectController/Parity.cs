/*
 * Names three parity settings, with values 0, 1 and 2 matching TParityCOM.
 */
namespace FenteVo.NanoEdit.DirectController
{
    public enum Parity
    {
        None = 0,
        Even = 1,
        Odd = 2
    }
}
