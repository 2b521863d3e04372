/*
 * Resolution keys. BaseResolution, Width and High match HmiProjectDtoInfo, and MyVersion recurs in
 * other key classes.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ResolutionInfo
    {
        public const string BaseResolution = "BaseResolution";
        public const string Width = "Width";
        public const string High = "High";
        public const string MyVersion = "MyVersion";
    }
}
