/*
 * Five string keys for a control window item, each value equal to its member name.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ControlWindowDtoInfo
    {
        public const string CharacterSet = "CharacterSet";
        public const string SuppDisplays = "SuppDisplays";
        public const string LibraryVersion = "LibraryVersion";
        public const string MinAppVersion = "MinAppVersion";
        public const string Name = "Name";
    }
}
