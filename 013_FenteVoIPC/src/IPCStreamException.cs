/*
 * Exception thrown by the stream reader and writer, carrying an IPC error type and a message text.
 */
using System;

namespace FenteVo.IPC
{
    public class IPCStreamException : ApplicationException
    {

        public IPCStreamException(IPCErrorType ipcError, string ipcErrorMessage)
        {
            IPCError = ipcError;
            IPCErrorMessage = ipcErrorMessage;
        }
        public IPCErrorType IPCError // IPC Error
        {
            get;
            private set;
        }
        /// <summary>
        /// Empty for timeouts; for asynchronous failures, the ToString() text of the caught
        /// exception.
        /// </summary>
        public string IPCErrorMessage // IPC Error
        {
            get;
            private set;
        }
    }
}
