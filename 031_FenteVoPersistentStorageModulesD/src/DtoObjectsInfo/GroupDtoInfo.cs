/*
 * Keys for a group item, with the same three values as QuickConnectionDtoInfo.
 */
namespace FenteVo.PersistentStorageModules.Dto.DtoObjectsInfo
{
    public static class GroupDtoInfo
    {
        public const string Name = "Name";
        public const string HistoryTypeRead = "HistoryTypeRead";
        public const string HistoryEnable = "HistoryEnable";
    }
}
