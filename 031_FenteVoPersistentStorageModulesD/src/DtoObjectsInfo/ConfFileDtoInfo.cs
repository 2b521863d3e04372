/*
 * Four string keys for configuration file items, each value equal to its member name.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ConfFileDtoInfo
    {
        public const string DefaultExtension = "DefaultExtension";
        public const string KeyName = "KeyName";
        public const string GroupConfFiles = "GroupConfFiles";
        public const string Name = "Name";
    }
}
