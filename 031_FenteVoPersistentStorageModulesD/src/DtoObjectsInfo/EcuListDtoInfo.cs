/*
 * Two keys for an ECU list: its name and its type.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class EcuListDtoInfo
    {
        public const string EcuListName = "EcuListName";
        public const string EcuListType = "EcuListType";
    }
}
