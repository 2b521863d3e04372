/*
 * Keys for the list of supported controller ids, its entries, and the list's version.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class SuppControllerIdsDtoInfo
    {
        public const string SuppControllerIds = "SuppControllerIds";
        public const string SuppControllerId = "SuppControllerId";
        public const string SuppContrIdVersion = "SuppContrIdVersion";
    }
}
