/*
 * Four keys for firmware extras. Inside this class, ExtraType names the constant rather than the
 * enum.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class FwExtrasDtoInfo
    {
        public const string Name = "Name";
        public const string Description = "Description";
        public const string KeyName = "KeyName";
        public const string ExtraType = "ExtraType";
    }
}
