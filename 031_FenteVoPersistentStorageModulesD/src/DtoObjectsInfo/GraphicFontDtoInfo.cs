/*
 * Four string keys, each equal to its member name, for a graphic font: displays, code pages, size
 * and format version.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class GraphicFontDtoInfo
    {
        public const string SuppDisplays = "SuppDisplays";
        public const string CodePages = "CodePages";
        public const string FontSize = "FontSize";
        public const string FormatVersion = "FormatVersion";
    }
}
