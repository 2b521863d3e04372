/*
 * Two classes of string key constants, one for AstArchive items and one for BufferedArchive items.
 * Each value equals its member name.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class AstArchiveDtoInfo
    {
        public const string Name = "Name";
        public const string Archives = "Archives";
        public const string AstVersion = "AstVersion";
    }

    /// <summary>
    /// Keys for a buffered archive: serial number and hardware name, the configuration CRC, length,
    /// known flag and last change, and the archive extension.
    /// </summary>
    public static class BufferedArchiveDtoInfo
    {
        public const string SerialNumber = "SerialNumber";
        public const string ConfigurationCrc = "ConfigurationCrc";
        public const string ConfigurationLength = "ConfigurationLength";
        public const string IsKnownConfiguration = "IsKnownConfiguration";
        public const string LastConfigurationChange = "LastConfigurationChange";
        public const string HwName = "HwName";
        public const string ArchiveExtension = "ArchiveExtension";
    }
}
