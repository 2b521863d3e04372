
/*
 * Adds a byte-backed IL3 mode to the base application mode; Mode starts as Amf, the zero value,
 * not Unknown.
 */
namespace FenteVo.Communication.DataContracts
{
    public class Il3ControllerApplicationMode : ControllerApplicationMode
    {
        public enum IL3ApplicationMode : byte
        {
            Unknown = 0xFF,
            Amf = 0x00,
            Mrs = 0x01
        }

        public IL3ApplicationMode Mode { get; set; }
    }
}
