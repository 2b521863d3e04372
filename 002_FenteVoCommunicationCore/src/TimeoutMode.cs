namespace FenteVo.Communication.Core
{
    public enum TimeoutMode
    {
        Standard,
        Programming,
        AutoDetect,
        // The names the connection reads its timeouts under.
        SendReceive = Standard,
        /// <summary>
        /// These share a value with AutoDetect, so a switch can list only one of them, and ToString
        /// may give either name.
        /// </summary>
        AutoDetection = AutoDetect
    }
}
