/*
 * Three string keys for template items: name, preview and order.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class TemplateDtoInfo
    {
        public const string Name = "Name";
        public const string Preview = "Preview";
        public const string Order = "Order";
    }
}
