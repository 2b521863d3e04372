/*
 * Seven string keys for a dictionary item, each equal to its member name: two language LCIDs, the
 * code page, the format type and version, and the supported controllers.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class DictionaryDtoInfo
    {
        public const string Name = "Name";
        public const string DictLanguageLcid = "DictLanguageLcid";
        public const string SourceLangLcid = "SourceLangLcid";
        public const string CodePage = "CodePage";
        public const string FormatType = "FormatType";
        public const string FormatVersion = "FormatVersion";
        public const string SuppControllers = "SuppControllers";
    }
}
