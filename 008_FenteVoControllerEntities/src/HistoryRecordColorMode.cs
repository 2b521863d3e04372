/*
 * History record color modes; negative values mark unknown or undefined records.
 */
namespace FenteVo.Controller.Entities
{
    public enum HistoryRecordColorMode
    {
        Unknown = -2,
        Undefined = -1,
        Info = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Start = 4,
        Stop = 5
    }
}
