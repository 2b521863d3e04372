/*
 * Byte-backed connection kinds. Only Direct is numbered, as 0, and the rest follow as 1, 2 and 3.
 */
namespace FenteVo.PersistentStorageModules.Dto
{
    public enum ConnectionTypes : byte
    {
        Direct = 0,

        Internet,

        Airgate,

        Hid
    }
}
