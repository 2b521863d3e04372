namespace FenteVo.Controller.Common
{
    public enum TimeStampType
    {
        RealTimeClock = 0,
        RealTimeClockWithMilliseconds,
        EngineHours,
        DefinedByHistRecord
    }
}
