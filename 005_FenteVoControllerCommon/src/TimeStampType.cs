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
        /// <summary>
        /// Unix is 8, leaving 7 unused; GpsDateTimeTenths follows as 9.
        /// </summary>
        Unix = Miliseconds + 2,
        GpsDateTimeTenths,
        /// <summary>
        /// The configuration tables' name of <see cref="EngineHours"/>.
        /// </summary>
        RunHours = EngineHours
    }
}
