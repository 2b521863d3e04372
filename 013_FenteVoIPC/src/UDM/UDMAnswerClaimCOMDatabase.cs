/*
 * Serializable answer to a claim request; it carries no data of its own.
 */
using System;


namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMAnswerClaimCOMDatabase : IPCAnswer, IUDMAnswerClaimCOMDatabase
    {
    }
}
