/*
 * Sixteen string keys for an HMI project item, each equal to its member name. BaseResolution,
 * Width and High hold the same text as the matching keys in ResolutionInfo.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class HmiProjectDtoInfo
    {
        public const string Name = "Name";
        public const string TouchMode = "TouchMode";
        public const string FullscreenProtected = "FullscreenProtected";
        public const string BaseResolution = "BaseResolution";
        public const string Preview = "Preview";
        public const string Width = "Width";
        public const string High = "High";
        public const string Automatic = "Automatic";
        public const string IsAutoRun = "IsAutoRun";
        public const string ControllerMappingTable = "ControllerMappingTable";
        public const string OriginalControllerGroup = "OriginalControllerGroup";
        public const string AutomaticTemplateIdGuid = "AutomaticTemplateIdGuid";
        public const string Description = "Description";
        public const string ControlWindows = "ControlWindows";
        /// <summary>
        /// OriginId and MappedId are keys separate from ControllerMappingTable, and both values
        /// equal their member names.
        /// </summary>
        public const string OriginId = "OriginId";
        public const string MappedId = "MappedId";
    }
}
