namespace FenteVo.Communication.Core
{
    public enum TimeoutMode
    {
        Standard,
        Programming,
        AutoDetect
    }
}
