/*
 * Three keys for a settings entry: the item id, the product GUID and the value.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class SettingsInfo
    {
        public const string ItemId = "ItemId";
        public const string ProductGuid = "ProductGuid";
        public const string ItemValue = "ItemValue";
    }
}
