/*
 * Date order choices; zero, the default, puts day before month.
 */
namespace FenteVo.Communication.DataContracts
{
    public enum ControllerDateFormat : int
    {
        DayMonthYear = 0,
        MonthDayYear = 1
    }
}
