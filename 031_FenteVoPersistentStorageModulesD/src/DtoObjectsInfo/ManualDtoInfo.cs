/*
 * Four string keys for manual items, each value equal to its member name.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ManualDtoInfo
    {
        public const string Name = "Name";
        public const string ManualType = "ManualType";
        public const string Section = "Section";
        public const string ApplicationType = "ApplicationType";
    }
}
