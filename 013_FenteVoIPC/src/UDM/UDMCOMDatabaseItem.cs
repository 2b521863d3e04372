/*
 * Serializable pair of a COM port number and its state, usable as an entry of the COM database
 * answer.
 */
using System;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMCOMDatabaseItem :  IUDMCOMDatabaseItem
    {
        public UDMCOMDatabaseItem(int comPortNumber, UDMCOMPortState comPortState)
        {
            COMPortNumber = comPortNumber;
            COMPortState = comPortState;
        }

        public UDMCOMPortState COMPortState { get; private set; }

        public int COMPortNumber { get; private set; }

    }
}
