namespace FenteVo.Controller.Common
{
    public enum TimeStampType
    {
        RealTimeClock = 0,
        RealTimeClockWithMilliseconds,
        EngineHours,
        DefinedByHistoryRecord,
        None,
        NotDetermined,
        Miliseconds,
        RunHours,
        Unix,
        GpsDateTimeTenths
    }
}
