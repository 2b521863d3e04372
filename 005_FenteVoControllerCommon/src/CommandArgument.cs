/*
 * Holds the raw 32-bit argument words sent with controller commands; KnownCommands pairs several
 * of them with a command number.
 */
namespace FenteVo.Controller.Common
{
    public static class CommandArgument
    {
        public const uint Start = 33423360;
        public const uint Stop = 50135040;
        public const uint HornReset = 83558400;
        public const uint FaultReset = 150405120;
        public const uint GcbOn = 300875776;
        public const uint GcbOff = 300941312;
        public const uint McbOn = 317587456;
        public const uint McbOff = 317652992;

        public const uint GcbOnOff   = 300810240;
        public const uint McbOnOff   = 317521920;
        
        public const uint ResetFromInitState = 1145307136;
        public const uint ResetStatistic = 8126464;
        public const uint RemoteKey0 = 0;
        public const uint RemoteKey31 = 31;
        public const uint RemoteOn = 2097152;
        public const uint RemoteOff = 1048576;
        /// <summary>
        /// EnableLogging and ClearHistory share 65536, and DisableLogging and RemoteKey0 share 0,
        /// so a value alone does not identify a command; the paired command number does.
        /// </summary>
        public const uint EnableLogging = 65536;
        public const uint DisableLogging = 0;
        public const uint ClearHistory = 65536;
    }
}
