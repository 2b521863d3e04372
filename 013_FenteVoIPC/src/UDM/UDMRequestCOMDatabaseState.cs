/*
 * Serializable request for COM database state; MaxNumPorts is a byte defaulting to 200, so it
 * ranges from 0 to 255.
 */
using System;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMRequestCOMDatabaseState : UDMProtocolCustomRequest, IUDMRequestCOMDatabaseState
    {
        public UDMRequestCOMDatabaseState()
        {
            MaxNumPorts = 200;
        }

        public byte MaxNumPorts { get; set; }
    }
}
