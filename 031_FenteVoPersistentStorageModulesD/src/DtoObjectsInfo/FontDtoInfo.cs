/*
 * Two keys for font items: the size and the font format.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class FontDtoInfo
    {
        public const string Size = "Size";
        public const string FontFormat = "FontFormat";
    }
}
