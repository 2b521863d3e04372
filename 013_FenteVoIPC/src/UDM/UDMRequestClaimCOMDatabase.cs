/*
 * Serializable request to claim a COM port; COMPortNumber starts at -1 and AutoClaim at false
 * until the sender sets them.
 */
using System;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMRequestClaimCOMDatabase : UDMProtocolCustomRequest, IUDMRequestClaimCOMDatabase
    {
        public UDMRequestClaimCOMDatabase()
        {
            COMPortNumber = -1;
            AutoClaim = false;
        }

        public int COMPortNumber { get; set; }

        public bool AutoClaim { get; set; }
    }
}
