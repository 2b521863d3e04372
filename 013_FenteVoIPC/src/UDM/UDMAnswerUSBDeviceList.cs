/*
 * Serializable answer carrying a list of USB devices, created empty in the constructor for
 * filling.
 */
using System;
using System.Collections.Generic;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMAnswerUSBDeviceList : IPCAnswer, IUDMAnswerUSBDeviceList
    {
        public UDMAnswerUSBDeviceList()
        {
            Items = new List<UDMUSBDevice>();
        }

        public List<UDMUSBDevice> Items { get; private set; }
    }
}
