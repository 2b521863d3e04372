/*
 * Loads a stored history for the connected controller and keeps the configuration CRC and length
 * it was looked up with. The constructor loads at once: it builds an empty History from the
 * connection's configuration and fills it from binary data found by controller type, serial
 * number, CRC and length. When nothing is stored, the history stays empty. Callers can check
 * whether it still fits a configuration and measure how far controller records overlap it.
 */
using System.Collections.Generic;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.ConnectionManager.HistoryLoading
{
    internal class HistoryFromPersistentStorage
    {
        private readonly uint? _configurationCrc;
        private readonly uint? _configurationLength;

        internal History History { get; }

        internal HistoryFromPersistentStorage(
            ControllerConnection connection, uint? configurationCrc, uint? configurationLength)
        {
            _configurationCrc = configurationCrc;
            _configurationLength = configurationLength;
            History = LoadHistory(connection);
        }

        private History LoadHistory(ControllerConnection connection)
        {
            History history = new History(connection.Configuration);

            var binaryHistory = PersistentStorageHelper.GetHistory(
                connection.ControllerDescription.ControllerType,
                connection.GetSerialNumber(),
                _configurationCrc, _configurationLength);
            if (binaryHistory != null)
            {
                history.Load(binaryHistory.Data);
            }

            return history;
        }

        internal bool IsValidForConfiguration(uint? configurationCrc, uint? configurationLength)
        {
            // Nullable comparison: two nulls count as equal, so a history looked up without CRC or
            // length matches a configuration that also lacks them.
            return _configurationCrc == configurationCrc
                && _configurationLength == configurationLength;
        }

        internal int GetOverlapSize(IEnumerable<HistoryRecord> controllerRecordsFromOldest)
        {
            return new HistoryOverlapFinder(
                History, controllerRecordsFromOldest).GetOverlapSize();
        }
    }
}
