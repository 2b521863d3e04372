/*
 * Bare exception type: its only constructor takes no message or inner exception.
 */
using System;

namespace FenteVo.Communication.ConnectionManager.HistoryLoading
{
    internal class LoadingCancelledException : Exception
    {
        public LoadingCancelledException()
        {
        }
    }
}
