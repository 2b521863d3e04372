/*
 * Three string keys, each equal to its member name, for the Wsv group id, the synchronization
 * setting and the version.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class WsvItemDtoInfo
    {
        public const string WsvGroupId = "WsvGroupId";
        public const string SynchronizeWithWsv = "SynchronizeWithWsv";
        public const string WsvItemVersion = "WsvItemVersion";
    }
}
