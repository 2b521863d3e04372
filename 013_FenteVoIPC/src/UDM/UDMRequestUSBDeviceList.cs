/*
 * Serializable request with no fields; its type alone selects the command.
 */
using System;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMRequestUSBDeviceList : UDMProtocolCustomRequest, IUDMRequestUSBDeviceList
    {
    }
}
