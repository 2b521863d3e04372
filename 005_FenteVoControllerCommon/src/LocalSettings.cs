namespace FenteVo.Controller.Common
{
    public enum LocalSettings
    {
        Standard,
        USFormat
    }
}
