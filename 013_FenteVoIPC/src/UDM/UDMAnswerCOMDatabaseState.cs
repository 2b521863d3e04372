/*
 * Serializable answer listing COM database items; the list starts empty for the handler to fill.
 */
using System;
using System.Collections.Generic;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMAnswerCOMDatabaseState : IPCAnswer, IUDMAnswerCOMDatabaseState
    {
        public UDMAnswerCOMDatabaseState()
        {
            Items = new List<IUDMCOMDatabaseItem>();
        }

        public List<IUDMCOMDatabaseItem> Items { get; private set; }

    }
}
