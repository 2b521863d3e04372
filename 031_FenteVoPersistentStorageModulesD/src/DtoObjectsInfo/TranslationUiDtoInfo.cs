/*
 * A UI translation item carries one key, its target application type.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class TranslationUiDtoInfo
    {
        public const string TargetAppType = "TargetAppType";
    }
}
