/*
 * Two USB communication modes as bytes; Hid is zero, the default.
 */
namespace FenteVo.Communication.DataContracts
{
    public enum ControllerUsbCommunicationMode : byte
    {
        Hid = 0x00,
        Cdc = 0x01,
    }
}
