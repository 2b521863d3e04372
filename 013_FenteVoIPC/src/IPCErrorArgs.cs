/*
 * Event arguments describing an IPC error: its type, an optional message and the package state
 * involved.
 */
using System;

namespace FenteVo.IPC
{
    public class IPCErrorArgs : EventArgs
    {
        public IPCErrorArgs(IPCErrorType errorType, string message, IPCPackageState packageState)
        {
            ErrorType = errorType;
            Message = message;
            PackageState = packageState;
        }

        public IPCErrorType ErrorType { get; private set; }
        public string Message { get; private set; }
        public IPCPackageState PackageState { get; private set; }

        public override string ToString()
        {
            // The message part is added only when Message differs from the empty string, so
            // ReadingAnswerDataTimeOut with an empty message gives just "Error type:
            // ReadingAnswerDataTimeOut".
            return "Error type: " + ErrorType + (Message != string.Empty ? " , Error message: " + Message : string.Empty);
        }
    }
}
