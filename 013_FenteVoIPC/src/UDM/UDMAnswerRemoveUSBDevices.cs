/*
 * Serializable answer type with no fields; its type alone identifies it.
 */
using System;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMAnswerRemoveUSBDevices : IPCAnswer, IUDMAnswerRemoveUSBDevices 
    {
    }
}
