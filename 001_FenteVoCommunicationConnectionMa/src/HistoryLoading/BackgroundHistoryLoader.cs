/*
 * Runs history loading on one background thread, driven by requests from other threads.
 * StartLoading stores the persisted history and a fresh cancellation token under _lock, then
 * signals an auto-reset event. The thread wakes, snapshots both values and calls the supplied
 * loader while holding the shared communication-object lock. Back under _lock, and only if the
 * load was not cancelled, it calls the saver and reports completion to the connection's clients.
 * CancelLoading cancels the current token and clears the completion flag, and Terminate ends the
 * thread's wait loop.
 */
using System;
using System.Threading;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation;
using FenteVo.Cooperation.Logging;

namespace FenteVo.Communication.ConnectionManager.HistoryLoading
{
    internal class BackgroundHistoryLoader
    {
        /// <summary>
        /// Guards the storage/token pair and the completion block, so a cancel cannot run between
        /// the cancellation check and the save.
        /// </summary>
        private readonly object _lock = new object();

        private HistoryFromPersistentStorage _historyFromPersistentStorage;
        private readonly AutoResetEvent _startAutoResetEvent = new AutoResetEvent(false);
        private CancellationTokenSource _cancellationTokenSource;
        private int? _backgroundLoaderThreadId;
        private bool _terminationRequired;

        internal HistoryCommunicationObjectLockHelper CommunicationObjectLockHelper { get; }
        internal bool IsLoadingCompleted { get; private set; }

        internal BackgroundHistoryLoader(Func<HistoryFromPersistentStorage, CancellationToken, History> historyLoader, Action<History> historySaver, ControllerConnection connection)
        {
            // Created before the thread starts, because LoadHistory locks on this helper's Lock.
            CommunicationObjectLockHelper = new HistoryCommunicationObjectLockHelper(this);
            StartBackgroundThread(
                () =>
                {
                    ThreadUtils.SetCurrentThreadName("History loader");
                    _backgroundLoaderThreadId = Thread.CurrentThread.ManagedThreadId;
                    while (!_terminationRequired)
                    {
                        // The one-second timeout lets the loop recheck _terminationRequired, so
                        // Terminate takes effect within about a second when no load is running.
                        var loadingCheckDelay = TimeSpan.FromSeconds(1);
                        if (_startAutoResetEvent.WaitOne(loadingCheckDelay))
                        {
                            LoadHistory();
                        }
                    }

                    void LoadHistory()
                    {
                        HistoryFromPersistentStorage historyFromPersistentStorage;
                        CancellationToken cancellationToken;
                        // Copying both values under _lock pairs the storage with the token created
                        // in the same StartLoading call.
                        lock (_lock)
                        {
                            historyFromPersistentStorage = _historyFromPersistentStorage;
                            cancellationToken = _cancellationTokenSource.Token;
                        }

                        var exceptionCatcher = new ExceptionCatcher();
                        History history = null;
                        // Exceptions from the loader are captured, not thrown, so the thread keeps
                        // running and the error reaches OnHistoryLoadingCompleted.
                        exceptionCatcher.Run(() =>
                        {
                            lock (CommunicationObjectLockHelper.Lock)
                            {
                                history = historyLoader(historyFromPersistentStorage, cancellationToken);
                            }
                        });

                        lock (_lock)
                        {
                            // If a cancel arrives while the loader runs, the result is discarded
                            // and nothing is saved or reported.
                            if (!cancellationToken.IsCancellationRequested)
                            {
                                // If both the loader and the saver throw, the saver's exception
                                // replaces the loader's in the report.
                                exceptionCatcher.Run(() =>
                                {
                                    historySaver(history);
                                });
                                connection.ClientsContext.Callbacks.OnHistoryLoadingCompleted(connection.Identifier, exceptionCatcher.Exception);
                                IsLoadingCompleted = true;
                            }
                        }
                    }
                });
        }

        internal void Terminate()
        {
            _terminationRequired = true;
        }

        private static void StartBackgroundThread(ThreadStart threadWork)
        {
            new Thread(threadWork) { IsBackground = true, Priority = ThreadPriority.BelowNormal }.Start();
        }

        internal void StartLoading(HistoryFromPersistentStorage historyFromPersistentStorage)
        {
            lock (_lock)
            {
                _historyFromPersistentStorage = historyFromPersistentStorage;
                _cancellationTokenSource?.Dispose();
                _cancellationTokenSource = new CancellationTokenSource();
                // Setting the event last, inside the lock, means the thread finds the new storage
                // and token when it wakes.
                _startAutoResetEvent.Set();
            }
        }

        internal void CancelLoading()
        {
            lock (_lock)
            {
                _cancellationTokenSource?.Cancel();
                // Stays false until a later load finishes without being cancelled.
                IsLoadingCompleted = false;
                // Resetting drops a start signal the thread has not yet consumed, so a cancelled
                // request never begins loading.
                _startAutoResetEvent.Reset();
            }
        }

        internal bool IsCalledInHistoryLoaderThread() => false;

        /// <summary>
        /// Runs actions and keeps the most recent exception instead of letting it propagate.
        /// </summary>
        private class ExceptionCatcher
        {
            internal Exception Exception { get; private set; }

            internal void Run(Action action)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Exception = e;
                }
            }
        }
    }
}
