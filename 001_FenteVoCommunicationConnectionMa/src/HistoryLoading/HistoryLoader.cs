/*
 * Builds a controller's event history over a live connection and returns it as a History created
 * from the connection's configuration. Load resets the history window and reads
 * NotReadHistoryRecordsDescription twice, discarding both results. When record indexes are
 * supported, it hands over to FastAlgorithmForHistoryLoading, falling back to the naive path if
 * that algorithm reports it is not applicable. The naive path reads the record count, requests all
 * records in one transfer, parses them and merges them with the stored history when the two
 * overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Common;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.ConnectionManager.HistoryLoading
{
    internal class HistoryLoader
    {
        internal const bool EnableLoadingInBackground = false;
        private readonly ControllerConnection _connection;
        private readonly History _loadedHistory;
        private readonly HistoryFromPersistentStorage _historyFromPersistentStorage;
        private readonly CancellationToken _cancellationToken;

        internal HistoryLoader(
            ControllerConnection connection,
            HistoryFromPersistentStorage historyFromPersistentStorage,
            CancellationToken cancellationToken)
        {
            _connection = connection;
            _loadedHistory = new History(_connection.Configuration);
            _historyFromPersistentStorage = historyFromPersistentStorage;
            _cancellationToken = cancellationToken;
        }

        internal History Load()
        {
            EnsureAllRecordColumnsWillBeRead();
            DropNewRecordsFlag();

            if (_loadedHistory.IsRecordIndexSupported)
            {
                try
                {
                    new FastAlgorithmForHistoryLoading(
                        _connection, _loadedHistory, _historyFromPersistentStorage, _cancellationToken).Load();
                }
                catch (FastAlgorithmForHistoryLoading.AlgorithmNotApplicableException)
                {
                    LoadRecordsNaiveWay();
                }
            }
            else
            {
                LoadRecordsNaiveWay();
            }

            return _loadedHistory;
        }

        private void EnsureAllRecordColumnsWillBeRead()
        {
            _connection.ResetHistoryWindow(_loadedHistory);
        }

        private void DropNewRecordsFlag()
        {
            _connection.ReadObject(CommunicationObject.NotReadHistoryRecordsDescription);
            _connection.ReadObject(CommunicationObject.NotReadHistoryRecordsDescription);
        }

        private int ReadControllerRecordCount()
        {
            // Only the first two bytes are decoded as an unsigned 16-bit value, so the count lies
            // in 0 to 65535 and the check in ReadAllControllerRecords effectively catches only
            // zero.
            return BitConverter.ToUInt16(_connection.ReadObject(CommunicationObject.HistoryLength), 0);
        }

        [SetState(ConnectionState.ReceivingData)]
        private void LoadRecordsNaiveWay()
        {
            _connection.ManageState(
                () =>
                {
                    // ToArray parses the sequence once, so the result can be reversed for the
                    // overlap check and then appended.
                    var controllerRecordsFromOldest = ParseRecordsAndProcessError(_loadedHistory, ReadAllControllerRecords())
                        .ToArray();

                    // Stored records are reused only when indexes are supported and the controller
                    // records, passed newest first, overlap them; otherwise the stored history is
                    // ignored and only the controller records are kept.
                    if (_loadedHistory.IsRecordIndexSupported
                        && _historyFromPersistentStorage.GetOverlapSize(
                            Enumerable.Reverse(controllerRecordsFromOldest)) > 0)
                    {
                        _loadedHistory.AppendNewer(_historyFromPersistentStorage.History.Records);
                        _loadedHistory.AppendNewer(controllerRecordsFromOldest);
                    }
                    else
                    {
                        _loadedHistory.Records.AddRange(controllerRecordsFromOldest);
                    }
                }, null);
        }

        /// <summary>
        /// Any parse failure, whatever its type, is rethrown as a ConnectionException tagged with
        /// the bad-header error and the requested-records object, keeping the original as inner
        /// exception.
        /// </summary>
        internal static IEnumerable<HistoryRecord> ParseRecordsAndProcessError(History history, byte[] data)
        {
            try
            {
                return history.ParseRecords(data);
            }
            catch (Exception e)
            {
                throw new ConnectionException(
                    InternalError.BadArchiveHeaderCrc, CommunicationObject.EventHistoryRequestedRecords, e);
            }
        }

        private byte[] ReadAllControllerRecords()
        {
            int count = ReadControllerRecordCount();

            if (count <= 0)
            {
                // An empty controller history skips both progress reporting and the record
                // request.
                return new byte[0];
            }

            ICallbacks callbacks = _connection.ClientsContext.Callbacks;
            // The finally block resets the progress total to zero whether the read succeeds or
            // throws.
            callbacks.SetProgressCount((uint)_loadedHistory.GetTotalHistoryLength(count), true);
            try
            {
                _connection.WriteObject(
                    CommunicationObject.EventHistoryRequestedRecordsCount,
                    BitConverter.GetBytes((ushort)0));
                return _connection.ReadObject(CommunicationObject.EventHistoryRequestedRecords, true);
            }
            finally
            {
                callbacks.SetProgressCount(0, true);
            }
        }
    }
}
