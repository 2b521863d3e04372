/*
 * String keys, each equal to its member name, for a display entry (CloneDtoInfo has a Displays
 * key). They cover the address, firmware and font files with their versions, the code page, the
 * type and MyVersion.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class CloneDisplayInfo
    {
        public const string Address = "Address";
        public const string FwFileName = "FwFileName";
        public const string FirmwareVersion = "FirmwareVersion";
        public const string FontFileName = "FontFileName";
        public const string FontCodePage = "FontCodePage";
        public const string FontVersion = "FontVersion";
        public const string DisplayType = "DisplayType";
        public const string MyVersion = "MyVersion";
    }
}
