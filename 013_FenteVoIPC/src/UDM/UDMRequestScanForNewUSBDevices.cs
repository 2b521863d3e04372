/*
 * Serializable request with no fields; its type alone identifies the command.
 */
using System;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMRequestScanForNewUSBDevices : UDMProtocolCustomRequest, IUDMRequestScanForNewUSBDevices
    {
    }
}
