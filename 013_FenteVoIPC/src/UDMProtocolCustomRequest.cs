/*
 * Serializable abstract base for the UDM request classes, giving them the IIPCRequest interface.
 */
using System;

namespace FenteVo.IPC
{
    [Serializable]
    public abstract class UDMProtocolCustomRequest : IIPCRequest
    {
    }
}
