/*
 * Serializable answer reporting that a request failed, carrying the request itself and the error
 * message text.
 */
using System;

namespace FenteVo.IPC.UDM
{
    [Serializable]
    public class UDMAnswerError : IPCAnswer, IUDMAnswerError
    {
        public UDMAnswerError(IIPCRequest request, string errorMessage)
        {
            Request = request;
            ErrorMessage = errorMessage;
        }

        public IIPCRequest Request { get; private set; }

        public string ErrorMessage { get; private set; }

    }
}
