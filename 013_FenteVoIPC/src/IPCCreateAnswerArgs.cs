/*
 * Event arguments carrying an incoming request; Answer starts null and, having a public setter,
 * can be filled in by a handler.
 */
using System;

namespace FenteVo.IPC
{
    public class IPCCreateAnswerArgs : EventArgs
    {
        public IPCCreateAnswerArgs(IIPCRequest request)
        {
            Request = request;
            Answer = null;
        }

        public IIPCRequest Request { get; private set; }

        public IIPCAnswer Answer { get; set; }
    }
}
