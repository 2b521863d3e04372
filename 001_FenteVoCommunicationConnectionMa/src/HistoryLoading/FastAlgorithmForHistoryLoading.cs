/*
 * Builds a full history by joining the records already in persistent storage with the controller
 * records that follow them, instead of reading the whole controller history. Load finds how many
 * controller records overlap the stored ones and reads the newer controller records from youngest
 * downward. It then checks that the controller did not overwrite or clear records in the meantime,
 * and fetches records added during the read. Any failed check throws
 * AlgorithmNotApplicableException before anything is appended to the target history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.ConnectionManager.HistoryLoading
{
    internal class FastAlgorithmForHistoryLoading
    {
        internal class AlgorithmNotApplicableException : Exception
        {
        }

        private readonly ControllerConnection _connection;

        private readonly History _historyToFill;
        private readonly HistoryFromPersistentStorage _historyFromPersistentStorage;
        private readonly ControllerHistoryRecordsProvider _controllerRecordsProvider;

        internal FastAlgorithmForHistoryLoading(ControllerConnection connection, History historyToFill, HistoryFromPersistentStorage historyFromPersistentStorage, CancellationToken cancellationToken)
        {
            _connection = connection;
            _historyToFill = historyToFill;
            _historyFromPersistentStorage = historyFromPersistentStorage;
            _controllerRecordsProvider = new ControllerHistoryRecordsProvider(_connection, _historyToFill, cancellationToken);
        }

        internal void Load()
        {
            if (_controllerRecordsProvider.RecordCount == 0 || _historyFromPersistentStorage.History.Records.Count == 0)
            {
                throw new AlgorithmNotApplicableException();
            }

            // A zero overlap means the stored records cannot be joined to the controller's
            // records.
            var overlapSize = _historyFromPersistentStorage.GetOverlapSize(_controllerRecordsProvider.GetRecordsFromOldest());
            if (overlapSize == 0)
            {
                throw new AlgorithmNotApplicableException();
            }

            var firstNewRecordIndex = overlapSize - 1;
            // Example: 100 controller records and an overlap of 30 give firstNewRecordIndex 29, so
            // positions 99 down to 30 (70 records) are read, followed by the stored records;
            // ToArray forces every controller read before the overwrite check.
            var historyRecords = MonitorProgress(LoadHistoryRecords(firstNewRecordIndex)).ToArray();
            
            // Checked after the reads, because records overwritten during reading would leave the
            // collected array inconsistent.
            if (_controllerRecordsProvider.HaveNewRecordsOverwrittenRecordAtIndex(firstNewRecordIndex))
            {
                throw new AlgorithmNotApplicableException();
            }
            
            var newRecords = _controllerRecordsProvider.ReadNewRecords();
            if (!IsAlgorithmStillApplicable(newRecords.Length))
            {
                throw new AlgorithmNotApplicableException();
            }
            
            // Both appends run only after every check has passed, so a thrown exception leaves
            // _historyToFill unchanged by this method.
            _historyToFill.AppendNewer(historyRecords);
            _historyToFill.AppendNewer(newRecords);
        }
        
        private bool IsAlgorithmStillApplicable(int newRecordsCount)
        {
            // Example: with capacity 100, reading 100 or more new records fails, as does a
            // controller history that has shrunk.
            return newRecordsCount < _controllerRecordsProvider.MaxRecordsCount &&
                   !_controllerRecordsProvider.WasHistoryCleared(newRecordsCount);
        }

        private IEnumerable<HistoryRecord> LoadHistoryRecords(int overlapRecordIndex)
        {
            for (var recordIndex = _controllerRecordsProvider.RecordCount - 1; recordIndex > overlapRecordIndex; recordIndex--)
            {
                yield return _controllerRecordsProvider.GetRecord(recordIndex);
            }

            foreach (var localRecord in _historyFromPersistentStorage.History.Records)
            {
                yield return localRecord;
            }
        }

        private IEnumerable<HistoryRecord> MonitorProgress(IEnumerable<HistoryRecord> records)
        {
            uint loadedItems = 0;
            foreach (var record in records)
            {
                var totalItemsCount = (uint) _controllerRecordsProvider.RecordCount;
                // Progress is reported only for the first RecordCount items; with 70 controller
                // records and 500 stored ones, callbacks run for items 1 to 100 and then stop.
                if (++loadedItems <= totalItemsCount)
                {
                    _connection.ClientsContext.Callbacks.OnProgressChanged(_connection.Identifier, totalItemsCount, loadedItems, true);
                }

                yield return record;
            }
        }
    }
}
