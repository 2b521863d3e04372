namespace FenteVo.Controller.Common
{
    /// <summary>
    /// Aliased members share values, so a switch cannot list both Standard and Universe.
    /// </summary>
    public enum LocalSettings
    {
        Standard,
        USFormat,
        // The configuration loaders name these formats so: the same two formats under a second name.
        Universe = Standard,
        Local = USFormat,
        TimeFormat24Hour = Standard,
        TimeFormat12Hour = USFormat
    }
}
