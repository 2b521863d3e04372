/*
 * Keys for a controller identity. The first four match SuppControllerIdInfo, but the version key
 * differs: ContrIdVersion here, SuppIdVersion there.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ControllerIdDtoInfo
    {
        public const string ControllerType = "ControllerType";
        public const string ApplicationType = "ApplicationType";
        public const string ApplicationBranch = "ApplicationBranch";
        public const string ApplicationVersion = "ApplicationVersion";
        public const string ContrIdVersion = "ContrIdVersion";
    }
}
