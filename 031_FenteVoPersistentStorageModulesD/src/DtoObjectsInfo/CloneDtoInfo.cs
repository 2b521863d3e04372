/*
 * Five string keys for a clone item, each equal to its member name. Name and Description recur
 * with the same text in other key classes.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class CloneDtoInfo
    {
        public const string Name = "Name";
        public const string Displays = "Displays";
        public const string Description = "Description";
        public const string ArchiveName = "ArchiveName";
        public const string HasFwModule = "HasFwModule";
    }
}
