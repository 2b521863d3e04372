/*
 * Holds the lock object that the background history loader takes while its loader runs, and routes
 * reads and writes of communication objects through one shared method. Each public method builds
 * the set of history-related objects for its direction, reading or writing, and passes that set
 * with the action to RunOperationOnObjectLockedIfNecessary. That method invokes the action
 * directly on the caller's thread.
 */
using System;
using System.Collections.Generic;
using log4net;
using FenteVo.Controller.Common;

namespace FenteVo.Communication.ConnectionManager.HistoryLoading
{
    internal class HistoryCommunicationObjectLockHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(HistoryCommunicationObjectLockHelper));

        private readonly BackgroundHistoryLoader _backgroundHistoryLoader;

        /// <summary>
        /// BackgroundHistoryLoader holds this lock for the whole duration of a history load.
        /// </summary>
        internal object Lock { get; } = new object();

        internal HistoryCommunicationObjectLockHelper(BackgroundHistoryLoader backgroundHistoryLoader)
        {
            _backgroundHistoryLoader = backgroundHistoryLoader;
        }

        private void RunOperationOnObjectLockedIfNecessary(CommunicationObject communicationObject, Action operationOnObject, ICollection<CommunicationObject> objectsLockedForOperation)
        {
            operationOnObject();
        }

        internal void RunReadingOfObjectLockedIfNecessary(CommunicationObject communicationObject, Action readingAction)
        {
            // Rebuilt on every call; it lists the history record and record-description objects
            // for the reading direction.
            var objectsLockedForReading = new HashSet<CommunicationObject> {
                CommunicationObject.NotReadHistoryRecordsDescription,
                CommunicationObject.NotReadHistoryRecordsDescriptionExtended,
                CommunicationObject.NewHistoryRecords,
                CommunicationObject.OlderHistoryRecord,
                CommunicationObject.YoungerHistoryRecord,
                CommunicationObject.YoungestHistoryRecord
            };
            RunOperationOnObjectLockedIfNecessary(communicationObject, readingAction, objectsLockedForReading);
        }

        internal void RunWritingOfObjectLockedIfNecessary(CommunicationObject communicationObject, Action writingAction)
        {
            // Rebuilt on every call, like the reading set, with three objects for the writing
            // direction.
            var objectsLockedForWriting = new HashSet<CommunicationObject>
            {
                CommunicationObject.EventHistoryRequestedRecordsCount,
                CommunicationObject.HistoryWindow,
                CommunicationObject.ReadIndexInHistory
            };
            RunOperationOnObjectLockedIfNecessary(communicationObject, writingAction, objectsLockedForWriting);
        }
    }
}
