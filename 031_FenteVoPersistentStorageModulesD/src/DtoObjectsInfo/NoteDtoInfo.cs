/*
 * Keys for notes and their attached data.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class NoteDtoInfo
    {
        public const string Name = "Name";
        public const string User = "User";
        /// <summary>
        /// This holds "Name", the same text as Name above, so the two constants name one key.
        /// </summary>
        public const string AdditionalDataName = "Name";
        public const string AdditionalDataDefaultExtension = "DefaultExtension";
    }
}
