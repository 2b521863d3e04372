namespace FenteVo.Controller.Common
{
    public enum TimeStampType
    {
        RealTimeClock = 0,
        RealTimeClockWithMilliseconds,
        EngineHours,
        DefinedByHistoryRecord,
        None,
        Unix,
        GpsDateTimeTenths,
        // The configuration loaders name these types so: the same time stamps under a second name.
        RunHours = EngineHours,
        NotDetermined = None,
        Miliseconds = RealTimeClockWithMilliseconds
    }
}
