/*
 * String key constants for an archive item. Every value equals its member name except
 * ConnectedModules, and const values are compiled into each referencing assembly.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ArchiveDtoInfo
    {
        public const string Name = "Name";
        public const string BuildType = "BuildType";
        public const string SerialNumber = "SerialNumber";
        public const string IdString = "IdString";
        public const string HwVersionIdChipVersion = "HwVersionIdChipVersion";
        public const string HwNameIdChip = "HwNameIdChip"; 
        public const string AppCreated = "AppCreated";
        public const string AppModified = "AppModified";
        public const string HwSerialNumberIdChip = "HwSerialNumberIdChip";
        public const string HwProperties = "HwProperties";
        public const string HwFeatures = "HwFeatures";
        public const string ConfigurationFormat = "ConfigurationFormat";
        public const string ConfigurationTerminalFormat = "ConfigurationTerminalFormat";
        public const string PasswordDecode = "PasswordDecode";
        /// <summary>
        /// Unlike the other members here, the value is not the member name. It is the class name
        /// ArchiveConnectedModuleInfo without its Info suffix, so a text search for the member name
        /// will not find where the value is used.
        /// </summary>
        public const string ConnectedModules = "ArchiveConnectedModule";
    }
}
