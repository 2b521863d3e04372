/*
 * Event arguments that carry only a package state, meaning the request and its package.
 */
using System;

namespace FenteVo.IPC
{
    public class IPCStateArgs : EventArgs
    {
        public IPCStateArgs(IPCPackageState packageState)
        {
            PackageState = packageState;
        }

        public IPCPackageState PackageState { get; private set; }
    }
}
