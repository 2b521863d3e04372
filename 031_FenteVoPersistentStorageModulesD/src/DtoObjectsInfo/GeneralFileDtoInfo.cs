/*
 * Two keys for general files: the name and the file group.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class GeneralFileDtoInfo
    {
        public const string Name = "Name";
        public const string FileGroup = "FileGroup";
    }
}
