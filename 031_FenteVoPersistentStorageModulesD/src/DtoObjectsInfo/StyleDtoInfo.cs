/*
 * Style items carry two keys: Name and Preview.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class StyleDtoInfo
    {
        public const string Name = "Name";
        public const string Preview = "Preview";
    }
}
