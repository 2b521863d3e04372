using System;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.ConnectionManager.HistoryLoading
{
    internal partial class ControllerHistoryRecordsProvider
    {
        /// <summary>
        /// Reads one record from the controller: the read index selects the slot, the actual record object holds it.
        /// </summary>
        private HistoryRecord ReadRecord(int index)
        {
            if (_cancellationToken.IsCancellationRequested)
                throw new LoadingCancelledException();

            _connection.WriteObject(CommunicationObject.ReadIndexInHistory, BitConverter.GetBytes((ushort)ToReadIndex(index)));
            return HistoryLoader.ParseRecordsAndProcessError(_loadedHistory, _connection.ReadObject(CommunicationObject.ActualHistoryRecord)).Single();
        }
    }
}
