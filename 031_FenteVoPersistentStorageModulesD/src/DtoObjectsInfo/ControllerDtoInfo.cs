/*
 * Keys for a controller item. The two history keys appear with the same text in GroupDtoInfo and
 * QuickConnectionDtoInfo.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class ControllerDtoInfo
    {
        public const string Name = "Name";
        public const string HistoryTypeRead = "HistoryTypeRead";
        public const string HistoryEnable = "HistoryEnable";
        public const string ControllerType = "ControllerType";
    }
}
