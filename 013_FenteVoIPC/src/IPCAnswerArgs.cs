/*
 * Event arguments pairing a received answer with the package state of the request it belongs to.
 */
using System;

namespace FenteVo.IPC
{
    public class IPCAnswerArgs : EventArgs
    {
        public IPCAnswerArgs(IIPCAnswer answer, IPCPackageState packageState)
        {
            Answer = answer;
            PackageState = packageState;
        }

        public IIPCAnswer Answer { get; private set; }

        public IPCPackageState PackageState { get; private set; }
    }
}
