namespace FenteVo.Controller.Common
{
    public enum LocalSettings
    {
        Standard,
        USFormat,
        Local,
        Universe,
        TimeFormat12Hour,
        TimeFormat24Hour
    }
}
