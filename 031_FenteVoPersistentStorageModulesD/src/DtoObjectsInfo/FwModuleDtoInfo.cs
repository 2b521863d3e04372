/*
 * Five string keys, each equal to its member name, for a firmware module item.
 * SupportedBootloaders has the same text as in FirmwareDtoInfo.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class FwModuleDtoInfo
    {
        public const string Identification = "Identification";
        public const string HwVersion = "HwVersion";
        public const string Name = "Name";
        public const string Description = "Description";
        public const string SupportedBootloaders = "SupportedBootloaders";
    }
}
