/*
 * Byte-backed application type; zero matches no member, only 1 and 2.
 */
namespace FenteVo.Controller.Entities
{
    public enum BpcApplicationType : byte
    {
        Solo = 1,
        Parallel = 2
    }
}
