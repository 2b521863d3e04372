/*
 * Five string keys for a firmware item. SuppControllers and SupportedBootloaders share their text
 * with keys in DictionaryDtoInfo and FwModuleDtoInfo.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class FirmwareDtoInfo
    {
        public const string Name = "Name";
        public const string Archive = "Archive";
        public const string SuppControllers = "SuppControllers";
        public const string Description = "Description";
        public const string SupportedBootloaders = "SupportedBootloaders";
    }
}
