/*
 * Serves the history-related communication objects of an offline archive from an in-memory
 * History, which is built from the archive's configuration and stored history data. Reads go
 * through CanBeFound and Find, which dispatch to one function per object and build the reply bytes
 * on demand. Writes go through CanBeProcessed and Process, which only store a requested record
 * count or a read index. A read index written this way decides which record a later
 * ActualHistoryRecord read returns. Find and Process index their dictionaries directly, so an
 * object without an entry throws KeyNotFoundException; callers check the matching Can method
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager.Archive
{
    internal class ArchiveHistoryCommunicationObjectManager
    {
        #region Private Fields

        /// <summary>
        /// Not readonly because ClearHistory replaces it. The lambdas read it through the field on
        /// every call, so they always see the current history.
        /// </summary>
        private History _history;
        private readonly Dictionary<CommunicationObject, Func<byte[]>> _findFunctions;
        private readonly Dictionary<CommunicationObject, Action<byte[]>> _processActions;
        /// <summary>
        /// Written through EventHistoryRequestedRecordsCount. A value of 0 means no count was
        /// given, and the whole history is then accepted.
        /// </summary>
        private ushort _requestedRecordsCount;
        /// <summary>
        /// Counts back from the newest record. Example: with 5 records, index 2 reads list position
        /// 5 - 1 - 2 = 2.
        /// </summary>
        private ushort _readIndex;

        #endregion

        #region Constructors

        internal ArchiveHistoryCommunicationObjectManager(ConnectionArchive archive)
        {
            // The history is created from the archive configuration before Load parses the stored
            // data. Without stored history it stays empty.
            _history = new History(archive.Configuration);
            if (archive.History != null)
            {
                _history.Load(archive.History.Data);
            }

            _findFunctions = CreateFindFunctions();
            _processActions = CreateProcessActions();
        }

        #endregion

        #region Private Methods
        private Dictionary<CommunicationObject, Func<byte[]>> CreateFindFunctions()
        {
            return new Dictionary<CommunicationObject, Func<byte[]>>
            {
                {CommunicationObject.ActualHistoryRecord, GetRecordAtReadIndex},
                {CommunicationObject.EventHistoryRequestedRecords, () =>
                {
                    // Example: with 10 records, a requested count of 0 or 10 passes and 4 throws.
                    if (_requestedRecordsCount != 0 && _requestedRecordsCount != _history.Records.Count)
                    {
                        throw new NotSupportedException("Currently only requests for whole history are expected on offline archives.");
                    }

                    // Returns the whole serialized history and ignores the read index.
                    return _history.Save();
                }},
                {CommunicationObject.EventHistoryRequestedRecordsCount, () => new byte[CommunicationObject.EventHistoryRequestedRecordsCount.Size.Value]},
                {CommunicationObject.HistoryLength, () => BitConverter.GetBytes((ushort)_history.Records.Count)},
                {CommunicationObject.HistoryWindow, () => new byte[CommunicationObject.HistoryWindow.Size.Value]},
                {CommunicationObject.MaxHistoryRecords, () => BitConverter.GetBytes((ushort)ushort.MaxValue)},
                {CommunicationObject.NewHistoryRecords, () => throw new ConnectionException(ControllerError.ResponseValueNotPrepared)},
                {CommunicationObject.NotReadHistoryRecordsDescription, () => new byte[CommunicationObject.NotReadHistoryRecordsDescription.Size.Value]},
                {CommunicationObject.ReadIndexInHistory, () => BitConverter.GetBytes(_readIndex)},
                {CommunicationObject.YoungestHistoryRecord, () =>
                {
                    // An empty history gives an empty array, and the read index is left unchanged.
                    if (_history.Records.Count == 0)
                    {
                        return new byte[0];
                    }

                    // Sets the read index to 0, which maps to the last list position, the newest
                    // record.
                    _readIndex = 0;
                    // The reset is a side effect, so later ActualHistoryRecord reads also start
                    // from the newest record.
                    return GetRecordAtReadIndex();
                }}
            };
        }

        private byte[] GetRecordAtReadIndex()
        {
            using (var memoryStream = new MemoryStream())
            using (var writer = new FenteVo.Cooperation.IO.BinaryWriter(memoryStream, true))
            {
                // There is no bounds check here: an index at or beyond the record count addresses
                // a position outside the list.
                _history.Records[_history.Records.Count - 1 - _readIndex].Save(writer);
                return memoryStream.ToArray();
            }
        }

        private Dictionary<CommunicationObject, Action<byte[]>> CreateProcessActions()
        {
            return new Dictionary<CommunicationObject, Action<byte[]>>
            {
                {CommunicationObject.EventHistoryRequestedRecordsCount, data =>
                {
                    // Reads the first two bytes in platform byte order. Data shorter than two
                    // bytes makes BitConverter throw ArgumentException, and any extra bytes are
                    // ignored.
                    _requestedRecordsCount = BitConverter.ToUInt16(data, 0);
                }},
                {CommunicationObject.ReadIndexInHistory, data =>
                {
                    // Not checked against the record count. It takes effect on the next
                    // ActualHistoryRecord read.
                    _readIndex = BitConverter.ToUInt16(data, 0);
                }}
            };
        }
        #endregion

        #region Internal Methods

        internal bool CanBeFound(CommunicationObject communicationObject)
        {
            return _findFunctions.ContainsKey(communicationObject);
        }

        internal byte[] Find(CommunicationObject communicationObject)
        {
            return _findFunctions[communicationObject].Invoke();
        }

        internal bool CanBeProcessed(CommunicationObject communicationObject)
        {
            return _processActions.ContainsKey(communicationObject);
        }

        internal void Process(CommunicationObjectData communicationObjectData)
        {
            // The key is the data's own communication object, and its Storage is passed as the
            // payload.
            _processActions[communicationObjectData.CommunicationObject].Invoke(communicationObjectData.Storage);
        }

        internal void ClearHistory(IConfigurationTerminal configuration)
        {
            // Only the history is replaced. The read index and requested count keep their values,
            // so a stale index can point past the new empty list.
            _history = new History(configuration);
        }
        #endregion
    }
}
