/*
 * Keys for quick connections, identical in text to the three keys in GroupDtoInfo.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class QuickConnectionDtoInfo
    {
        public const string Name = "Name";
        public const string HistoryTypeRead = "HistoryTypeRead";
        public const string HistoryEnable = "HistoryEnable";
    }
}
