/*
 * Manages one connection to a controller, live or opened from an archive, through a proxy, with a
 * buffer of cached objects that reads use first. Every proxy request passes through Run, which
 * calls ManageState and then takes a run lock. ManageState finds the connection state from the
 * SetState attribute on the calling method, sets it for the duration of the request and falls back
 * to Connected afterwards. Clients are told of state changes and of status bits through
 * ClientsContext callbacks. A background thread writes the access code again whenever a request
 * fails with AccessRightsNotDefined. Initialize must be called after construction so that the
 * refresh manager is set up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using FenteVo.Communication.ConnectionManager.Archive;
using FenteVo.Communication.ConnectionManager.Breakers;
using FenteVo.Communication.ConnectionManager.ControllerLogs;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Communication.ConnectionManager.LEDs;
using FenteVo.Communication.ConnectionManager.Settings;
using FenteVo.Communication.ConnectionManager.UserAccess;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.Core.Terminals;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Archives.DataBlocks;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager
{
    public partial class ControllerConnection : IComObjectProvider
    {
        /// <summary>
        /// AllowProgramming polls once a second and, after this many polls, asks the client whether
        /// it should keep waiting for the controller.
        /// </summary>
        private const int AllowProgrammingCallbackAfterInSeconds = 10;
        /// <summary>
        /// AllowProgramming gives up with AcknowledgeTimeout when its poll counter reaches this
        /// value, which is roughly one minute of one-second sleeps.
        /// </summary>
        private const int AllowProgrammingTimeoutInSeconds = 60;
        private const int MillisecondsInSecond = 1000;
        /// <summary>
        /// Time TryEnterRunLock waits for the run lock while the connection is healthy.
        /// </summary>
        private const int RunTimeoutInSeconds = 60;
        /// <summary>
        /// Shorter wait used while the state is LostConnection, so requests to an unreachable
        /// controller fail sooner with ConnectionIsBusy.
        /// </summary>
        private const int RunErrorTimeoutInSeconds = 10;

        private readonly log4net.ILog _log;
        /// <summary>
        /// Replaced as a whole by SetState under _setStateLock and never modified in place. It
        /// starts as Connected with no method name or communication object.
        /// </summary>
        private ControllerConnectionState _state;
        /// <summary>
        /// Re-entrancy guard for SynchronizeSubstitutions. That method calls WriteObject, which
        /// would call back into SynchronizeSubstitutions without this flag.
        /// </summary>
        private bool _isSynchronizingSubstitutions;
        /// <summary>
        /// Last status reported by the controller. The setter compares each new value with this one
        /// to raise transition callbacks.
        /// </summary>
        private CommunicationState _communicationState;
        /// <summary>
        /// Last controller state. Its setter raises start and stop callbacks by comparing the old
        /// and new bits.
        /// </summary>
        private ControllerState _controllerState;

        internal ConnectionSettings Settings { get; }
        /// <summary>
        /// Held by Run for the whole of one proxy action, so only one request is on the wire at a
        /// time.
        /// </summary>
        private readonly object _runLock = new object();
        /// <summary>
        /// Guards replacing _state. ManageState's finally block also takes it, so its check and
        /// reset happen as one step.
        /// </summary>
        private readonly object _setStateLock = new object();
        /// <summary>
        /// Serialises reading controller logs into an archive so that two archive requests never
        /// read the logs at the same time.
        /// </summary>
        private readonly object _controllerLogsReadingLock = new object();
        internal readonly ClientsContext ClientsContext = new ClientsContext();
        /// <summary>
        /// Held while ManageState sets the declared state and runs the action, so the actions of
        /// separate top-level requests do not interleave.
        /// </summary>
        private readonly object _manageStateLock = new object();
        /// <summary>
        /// Set by ManageState when the controller reports AccessRightsNotDefined, which wakes the
        /// re-entry thread. StopReenteringAccessCode sets the field to null to end that thread.
        /// </summary>
        private AutoResetEvent _reenterAccessCode = new AutoResetEvent(false);

        internal ControllerConnection(ConnectionProxy proxy, ConnectionInfo connectionInfo)
        {
            // The connection counts as Connected from the start, with no method or object
            // attached.
            _state = new ControllerConnectionState(ConnectionState.Connected, null, null);

            // Identifier tags every log line and client callback of this connection, so the empty
            // GUID is rejected.
            if (connectionInfo.ConnectionIdentifier == Guid.Empty) throw new ArgumentException("Invalid connection identifier", nameof(connectionInfo));
            Identifier = connectionInfo.ConnectionIdentifier;
            _log = new LogWithConnectionId(log4net.LogManager.GetLogger(typeof(ControllerConnection)), Identifier);
            Proxy = proxy;
            ControllerAddress = connectionInfo.ControllerAddress;
            Buffer = new ControllerConnectionBuffer();
            UserAccessManager = new UserAccessManager(this);
            RefreshManager = new RefreshManager(this);
            // GlobalSettings is always overwritten from the database, whether the caller supplied
            // settings or a new default instance is used.
            Settings = connectionInfo.Settings ?? new ConnectionSettings();
            Settings.GlobalSettings = DatabaseFacade.GetGlobalConnectionSettings();
            // Long-lived worker that sleeps on the event. Each signal makes it write the stored
            // access code straight through the proxy, outside Run, so the write neither changes
            // the state nor takes the run lock.
            new Thread(() =>
            {
                ThreadUtils.SetCurrentThreadName("Reenter Access Code");
                while (_reenterAccessCode != null)
                {
                    _reenterAccessCode?.WaitOne();
                    // StopReenteringAccessCode clears the field before setting the event, so a
                    // thread woken this way sees null here and exits instead of writing.
                    if (_reenterAccessCode == null) return;
                    try
                    {
                        Proxy.WriteAccessCode(ControllerAddress, AccessCode, new EmptyContext());
                    }
                    catch (Exception e)
                    {
                        _log.Warn("Can't reenter access code", e);
                        // After a failed write the thread pauses a minute before it waits for the
                        // next signal. This limits retries when the controller keeps refusing.
                        Thread.Sleep(TimeSpan.FromMinutes(1));
                    }
                }
            }).Start();
        }

        /// <summary>
        /// Archive connections have no live controller to poll, so they initialise the refresh
        /// manager but register no periodic refreshes.
        /// </summary>
        internal void Initialize()
        {
            RefreshManager.Initialize();

            if (!IsArchive)
            {
                RefreshManager.RegisterRefreshes();
            }
        }

        public Guid Identifier { get; }

        public bool IsArchive => Proxy.IsArchive;

        public UserAccessManager UserAccessManager { get; }

        /// <summary>
        /// Every assignment raises callbacks. The "changed" and "new record" flags fire whenever
        /// they are true in the new value, even if they were already true before. Lock and seal
        /// flags fire only on a transition. For example, IsTerminalLocked going from false to true
        /// raises TerminalLocked, true to false raises TerminalUnlocked, and true to true raises
        /// nothing.
        /// </summary>
        public CommunicationState CommunicationState
        {
            get { return _communicationState; }
            internal set
            {
                var oldState = _communicationState;
                _communicationState = value;

                NotifyOnBitSet(value.IsNewHistoryRecord || value.IsHistoryEmptied, CallbackType.HistoryChanged);
                NotifyOnBitSet(value.IsAlarmListChanged || value.IsNewAlarmListRecord, CallbackType.AlarmListChanged);
                NotifyOnBitSet(value.IsDiagnosticCodesChanged, CallbackType.DiagnosticCodeListChanged);

                NotifyOnBitSet(value.IsExtendedModulesChanged, CallbackType.PeripheryListChanged);

                // The first assignment only sets the baseline; with no previous value there is no
                // transition to report.
                if (oldState != null)
                {
                    NotifyOnBitChanged(value.IsTerminalLocked, oldState.IsTerminalLocked, CallbackType.TerminalLocked, CallbackType.TerminalUnlocked);
                    NotifyOnBitChanged(value.IsControllerSealed, oldState.IsControllerSealed, CallbackType.TerminalSealed, CallbackType.TerminalUnsealed);
                    NotifyOnBitChanged(value.IsCommandingLocked, oldState.IsCommandingLocked, CallbackType.TerminalCommandingLocked, CallbackType.TerminalCommandingUnlocked);
                }
            }
        }

        /// <summary>
        /// Uses the same transition rules as CommunicationState. The first assignment raises
        /// nothing, and later ones raise the start or end callback only when a bit flips.
        /// </summary>
        public ControllerState ControllerState
        {
            get { return _controllerState; }
            internal set
            {
                var oldState = _controllerState;
                _controllerState = value;

                if (oldState != null)
                {
                    NotifyOnBitChanged(value.IsModeChangeLocked, oldState.IsModeChangeLocked, CallbackType.ControllerModeChangeLocked, CallbackType.ControllerModeChangeUnlocked);
                    // An alarm becoming active or inactive is reported to clients as
                    // IndicationState or IndicationStateFinished.
                    NotifyOnBitChanged(value.IsAlarmActive, oldState.IsAlarmActive, CallbackType.IndicationState, CallbackType.IndicationStateFinished);
                    NotifyOnBitChanged(value.IsHornActive, oldState.IsHornActive, CallbackType.HornStarted, CallbackType.HornStopped);
                }
            }
        }

        /// <summary>
        /// Throws StateInternalError until the buffer holds a parsed configuration. Callers that
        /// can run earlier should check IsConfigurationLoaded first.
        /// </summary>
        public IConfigurationTerminal Configuration
        {
            get
            {
                if (!IsConfigurationLoaded) throw new ConnectionException(InternalError.StateInternalError);
                return Buffer.Configuration;
            }
        }

        public bool IsConfigurationLoaded => Buffer.Configuration != null;

        /// <summary>
        /// Raw configuration table bytes as held by the buffer. Throws while they have not been
        /// loaded, independently of whether Configuration is parsed.
        /// </summary>
        public byte[] ConfigurationData
        {
            get
            {
                if (Buffer.ConfigurationData == null) throw new ConnectionException(InternalError.StateInternalError);
                return Buffer.ConfigurationData;
            }
        }

        /// <summary>
        /// Throws ControllerDescriptionTableMissing while the buffer has no description.
        /// Programming and reset calls depend on it.
        /// </summary>
        public ControllerDescription ControllerDescription
        {
            get
            {
                if (Buffer.ControllerDescription == null) throw new ConnectionException(InternalError.ControllerDescriptionTableMissing);
                return Buffer.ControllerDescription;
            }
        }

        public ProgramIdentification ArchiveCreator => Proxy.ArchiveCreator;
        public ApplicationVersion FirmwareVersion => Buffer.FirmwareVersion;
        public string FirmwareVersionAsString => Buffer.FirmwareVersionAsString;

        /// <summary>
        /// Goes through Run, so the command gets state handling and the run lock. The password
        /// comes from UserAccessManager, as with other writes.
        /// </summary>
        private void ExecuteCommand(CommandNumber number, uint argument)
        {
            Run(innerContext =>
            {
                Proxy.ExecuteCommand(ControllerAddress, number, argument, innerContext, UserAccessManager.PasswordToSendInMessages);
            });
        }

        public void ExecuteCommand(Command command) => ExecuteCommand(command.Number, command.Argument);

        /// <summary>
        /// Serialises the memory archive into a new MemoryStream and stamps it with this assembly's
        /// version as the communication service program. Logs can only be read from a live
        /// controller, so ArchiveWithLogs is refused when this connection is itself an archive.
        /// </summary>
        public Stream GetBinaryArchive(ArchiveContentType archiveContentType, bool storeUserManagementForCloning = true)
        {
            if (archiveContentType == ArchiveContentType.ArchiveWithLogs && IsArchive) throw new NotSupportedException("Storing logs in archive is not supported for offline connection.");

            var stream = new MemoryStream();
            var serializer = new MemoryArchiveBinarySerializer();
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            serializer.Serialize(stream, GetMemoryArchive(archiveContentType), new ProgramIdentification(ProgramCode.CommunicationService, new ApplicationVersion(version.Major, version.Minor, version.Build, version.Revision)));
            return stream;
        }

        /// <summary>
        /// Builds the archive in stages. It always stores parameters, the identification string and
        /// values, with native archives keeping only a subset of values. Every other content type
        /// adds clone objects, serial number, alarm list, history, identification chip, periphery
        /// list and language. ArchiveWithLogs also adds controller logs. It needs Configuration,
        /// ConfigurationData and, for non-native archives, the alarm list to be loaded, because
        /// their getters throw otherwise.
        /// </summary>
        private MemoryArchive GetMemoryArchive(ArchiveContentType archiveContentType)
        {
            #region storing parameters, identificationTable, extendedModules and configStruct

            var memoryArchive = new ConnectionArchive();
            memoryArchive.Controller = Configuration.ConfigurationVersion.ControllerType;
            memoryArchive.ConfigurationTable = ConfigurationData.ToArray();

            // store data of parameters
            foreach (var description in Configuration.ParametersDescription)
            {
                var id = description.Number;

                // Each parameter is taken from the buffer and converted to the archive's units
                // before it is stored under its object number.
                var source = Buffer.GetObject((CommunicationObject)id);
                var data = memoryArchive.GetDataWithConvertedUnit(description, source, true);

                memoryArchive.SetpointsData.Add(new SetpointData((CommunicationObject)id, data));
            }


            memoryArchive.IdString = GetIdentificationString();

            // store data of values (required values only for native archive)
            foreach (var description in Configuration.ValuesDescription)
            {
                // Version-related values are kept even in a native archive, alongside those needed
                // for visibility evaluation.
                var visibilityValue = (CommunicationObject)description.Number == CommunicationObject.SwVersion || (CommunicationObject)description.Number == CommunicationObject.SwPatchVersion || (CommunicationObject)description.Number == CommunicationObject.FirmwareVersionText || (CommunicationObject)description.Number == CommunicationObject.SwVersionOld;

                // A native archive keeps only values that RefreshManager uses to decide
                // visibility, plus the version values. Other content types keep every value.
                if (archiveContentType != ArchiveContentType.NativeArchive || RefreshManager.ValuesInvolvedInVisibilityEvaluation.Contains((CommunicationObject)description.Number) || visibilityValue)
                {
                    int id = description.Number;
                    var state = new byte[0];
                    var source = Buffer.GetObjectIfExists((CommunicationObject)id);

                    // use case: cloning
                    if (IsArchive && source == null)
                    {
                        continue;
                    }

                    // The state bytes come from ReadState, which throws if the buffer lacks the
                    // state of a value declared to have one, so an incomplete buffer aborts the
                    // archive.
                    if (description.HasState)
                    {
                        state = ReadState((CommunicationObject)id);
                    }

                    var data = memoryArchive.GetDataWithConvertedUnit(description, source, true);

                    memoryArchive.ValuesData.Add(new ValueData((CommunicationObject)id, data, state));
                }
            }

            // Terminal descriptions are stored only when the object exists, with an empty state
            // array.
            var result = this.ReadObjectIfExists(CommunicationObject.TerminalDescriptions, Array.Empty<ControllerError>());
            if (result != null)
            {
                memoryArchive.ValuesData.Add(new ValueData(CommunicationObject.TerminalDescriptions, result, new byte[0]));
            }

            #endregion

            // Native archives stop here; everything below is extra data for clone and full
            // archives.
            if (archiveContentType != ArchiveContentType.NativeArchive)
            {
                // Clone and user-management objects are optional: AddUncommonObjectData stores
                // each one only if the buffer holds it.
                AddUncommonObjectData(memoryArchive, CommunicationObject.CloneData);
                AddUncommonObjectData(memoryArchive, CommunicationObject.CloneDataWithCheck);

                AddUncommonObjectData(memoryArchive, CommunicationObject.CloneUserManagement);
                AddUncommonObjectData(memoryArchive, CommunicationObject.CloneUserManagementAliases);


                memoryArchive.SerialNumber = (uint)GetSerialNumber();

                // GetAlarmList throws when no alarm list is buffered, so a non-native archive
                // cannot be made without one.
                var alarmList = GetAlarmList();

                memoryArchive.AlarmList = alarmList.Save();
                memoryArchive.DiagnosticCodes = alarmList.SaveDiagnosticCodes();

                // History is optional. Its columns are recorded by communication object number in
                // the order of the history description, and the records are saved alongside them.
                if (Buffer.History != null)
                {
                    memoryArchive.History = new BinaryHistory();

                    var history = GetHistory();
                    foreach (var id in history.HistoryDescription)
                    {
                        memoryArchive.History.Columns.Add(new BinaryHistoryColumn((ushort)id.ComObject.Number));
                    }

                    memoryArchive.History.Data = history.Save();
                    memoryArchive.History.IsClientRequest = false;
                }

                // The identification chip may be absent, and GetPeripheryList returns null when
                // the controller reported that the periphery object does not exist. Both then
                // leave their archive fields null.
                memoryArchive.IdentificationChip = GetIdentificationChip()?.Save();
                memoryArchive.ConnectedModules = GetPeripheryList()?.Save();
                memoryArchive.SelectedLanguageIdx = (byte)Configuration.TerminalSettings.SelectedLanguage;
            }

            if (archiveContentType == ArchiveContentType.ArchiveWithLogs)
            {
                // Logs are read under a lock so that only one archive at a time reads controller
                // logs.
                lock (_controllerLogsReadingLock)
                {
                    var logs = new ControllerLogsProvider(this).GetLogs();
                    memoryArchive.Logs = logs;
                }
            }

            return memoryArchive;
        }

        /// <summary>
        /// Copies one object into the archive's uncommon-object list only when the buffer has data
        /// for it.
        /// </summary>
        private void AddUncommonObjectData(ConnectionArchive archive, CommunicationObject communicationObject)
        {
            var communicationObjectData = Buffer.GetObjectIfExists(communicationObject);
            if (communicationObjectData != null)
            {
                archive.UncommonObjectsData.Add(new UncommonObjectData(communicationObject, communicationObjectData));
            }
        }

        public byte[] ReadObject(CommunicationObject communicationObject)
        {
            return ReadObject(communicationObject, false);
        }

        /// <summary>
        /// Serves from the buffer when it can. On a miss, the controller is read inside Run, under
        /// the history loader's per-object lock when that helper requires it. The buffer is checked
        /// again inside, because another thread may have filled it while this one waited. Progress
        /// is reported as history loading when called on the loader thread or during synchronous
        /// history loading.
        /// </summary>
        internal byte[] ReadObject(CommunicationObject communicationObject, bool isDuringSynchronousHistoryLoading)
        {
            var data = Buffer.GetObject(communicationObject);
            if (data == null)
            {
                RefreshManager.BackgroundHistoryLoader.CommunicationObjectLockHelper.RunReadingOfObjectLockedIfNecessary(communicationObject, () =>
                {
                    Run(innerContext =>
                    {
                        data = Buffer.GetObject(communicationObject) ?? Proxy.ReadObject(communicationObject, ControllerAddress, innerContext);
                    }, RefreshManager.BackgroundHistoryLoader.IsCalledInHistoryLoaderThread() || isDuringSynchronousHistoryLoading);
                });
            }

            // Objects with a declared size are checked after reading. For example, a four-byte
            // object that comes back with two bytes raises UnexpectedDataLength.
            if (communicationObject.Size != null && data.Length != communicationObject.Size)
            {
                throw new ConnectionException(InternalError.UnexpectedDataLength, communicationObject);
            }

            return data;
        }

        /// <summary>
        /// Reads states only from the buffer and never contacts the controller. An object missing
        /// from the value descriptions, or declared without a state, gives a different error from a
        /// state that simply has not been buffered yet.
        /// </summary>
        public byte[] ReadState(CommunicationObject communicationObject)
        {
            var description = Configuration.ValuesDescription.FindComObject((int)communicationObject);
            if (description == null || !description.HasState)
            {
                throw new ConnectionException(InternalError.CommunicationObjectDescriptionMissing, communicationObject);
            }

            if (!Buffer.States.ContainsKey(communicationObject))
            {
                throw new ConnectionException(InternalError.ComObjectStateMissing, communicationObject);
            }

            return Buffer.States[communicationObject];
        }

        /// <summary>
        /// The attribute is found on the stack by GetStateAndMethodName, so the connection reports
        /// Programming for the whole call and the proxy switches into programming mode.
        /// </summary>
        [SetState(ConnectionState.Programming)]
        public void WriteConfigurationTable(byte[] source, IContext context, Guid clientId)
        {
            // Holding RefreshManager.Lock keeps refreshes from running against the controller
            // while the configuration is being replaced.
            lock (RefreshManager.Lock)
            {
                ManageState(() =>
                {
                    Run(innerContext =>
                    {
                        // While programming, the proxy may ask for the password again, and this
                        // handler answers with the caller's context. It is removed in finally so
                        // handlers do not pile up across calls.
                        EventHandler reenterPasswordHandler = (s, e) => { UserAccessManager.ReenterPassword(context); };
                        try
                        {
                            Proxy.ReenterPasswordRequired += reenterPasswordHandler;
                            Proxy.GetProgrammingManager(ControllerAddress, ControllerDescription, innerContext).WriteConfiguration(source);
                        }
                        finally
                        {
                            Proxy.ReenterPasswordRequired -= reenterPasswordHandler;
                        }
                    });

                    // The new configuration is applied from the written bytes. This runs inside
                    // ManageState but outside Run, so the state stays Programming while the
                    // refresh runs.
                    RefreshManager.RefreshConfiguration(source, clientId);
                });
            }
        }

        /// <summary>
        /// Writes firmware either to a terminal or to an SPI slot while the connection reports
        /// ProgrammingFirmware. Refresh is held off through RefreshManager.Lock, as for
        /// configuration writes.
        /// </summary>
        [SetState(ConnectionState.ProgrammingFirmware)]
        public void WriteFirmware(byte[] source, SpiSlot? spiSlot, TerminalIdentification terminalIdentification, bool includeConnectionRefresh, IContext context)
        {
            lock (RefreshManager.Lock)
            {
                ManageState(() =>
                {
                    Run(innerContext =>
                    {
                        EventHandler reenterPasswordHandler = (s, e) => { UserAccessManager.ReenterPassword(context); };
                        try
                        {
                            Proxy.ReenterPasswordRequired += reenterPasswordHandler;
                            var programmingManager = Proxy.GetProgrammingManager(ControllerAddress, ControllerDescription, innerContext);
                            // Target selection works as follows. With a terminal and no slot, the
                            // firmware goes to the terminal. With no terminal, it goes to the
                            // slot, which may itself be null. With both given, an
                            // ArgumentException is thrown after the handler is detached.
                            if (spiSlot == null && terminalIdentification != null)
                            {
                                programmingManager.WriteFirmware(source, terminalIdentification);
                                return;
                            }

                            if (terminalIdentification == null)
                            {
                                programmingManager.WriteFirmware(source, spiSlot);
                                return;
                            }

                            throw new ArgumentException("At least one of the parameters \"spiSlot\" or \"terminalIdentification\" must be null.");
                        }
                        finally
                        {
                            Proxy.ReenterPasswordRequired -= reenterPasswordHandler;
                        }
                    });

                    // New firmware can change the controller description, so it is read again. The
                    // communication state is refreshed only when the caller asks for it.
                    RefreshManager.RefreshControllerDescription();
                    if (includeConnectionRefresh)
                    {
                        //connection refresh
                        RefreshManager.RefreshCommunicationState(false);
                    }
                });
            }
        }

        /// <summary>
        /// Has no SetState attribute, so the state is whatever the call stack declares, Connected
        /// by default. It passes the current ConfigurationData, which throws if no configuration
        /// table has been loaded.
        /// </summary>
        public void ResetController(IContext context)
        {
            lock (RefreshManager.Lock)
            {
                Run(innerContext =>
                {
                    EventHandler reenterPasswordHandler = (s, e) => UserAccessManager.ReenterPassword(context);
                    try
                    {
                        Proxy.ReenterPasswordRequired += reenterPasswordHandler;
                        Proxy.GetProgrammingManager(ControllerAddress, ControllerDescription, innerContext).ResetController(ConfigurationData);
                    }
                    finally
                    {
                        Proxy.ReenterPasswordRequired -= reenterPasswordHandler;
                    }
                });
            }
        }

        /// <summary>
        /// The order matters. The write goes to the controller first, then to the buffer. Refresh
        /// listeners are notified only when the buffer reports that the value changed. Substitution
        /// partners follow, and a ControllerMode write starts a separate thread to read the mode
        /// back, so this call does not wait for that read.
        /// </summary>
        public void WriteObject(CommunicationObject communicationObject, byte[] data)
        {
            RefreshManager.BackgroundHistoryLoader.CommunicationObjectLockHelper.RunWritingOfObjectLockedIfNecessary(communicationObject, () =>
            {
                Run(innerContext =>
                {
                    Proxy.WriteObject(communicationObject, data, ControllerAddress, innerContext, UserAccessManager.PasswordToSendInMessages);
                });

                if (Buffer.SetObject(communicationObject, data))
                {
                    RefreshManager.OnCommunicationObjectsChanged(communicationObject);
                }

                SynchronizeSubstitutions(communicationObject, data);

                if (communicationObject == CommunicationObject.ControllerMode)
                {
                    // The read-back runs on its own thread and nothing awaits it, so its
                    // exceptions are only logged.
                    new Thread(() =>
                    {
                        ThreadUtils.SetCurrentThreadName("Refresh Controller Mode");
                        try
                        {
                            RefreshManager.RefreshCommunicationObject(CommunicationObject.ControllerMode, null, null);
                        }
                        catch (Exception e)
                        {
                            _log.Error("Thread failed.", e);
                        }
                    }).Start();
                }
            });
        }

        /// <summary>
        /// Each of these getters throws its own error while the buffer has not yet loaded the
        /// corresponding data.
        /// </summary>
        public AlarmList GetAlarmList()
        {
            if (Buffer.AlarmList == null) throw new ConnectionException(InternalError.ComponentContainingDataNotInitialized);

            return Buffer.AlarmList;
        }

        public Statistic GetControllerStatistic()
        {
            if (Buffer.Statistic == null) throw new ConnectionException(InternalError.StatisticMissing);

            return Buffer.Statistic;
        }

        public History GetHistory()
        {
            if (Buffer.History == null) throw new ConnectionException(InternalError.HistoryProviderMissing);

            return Buffer.History;
        }

        /// <summary>
        /// The command clears the history on the controller and the local records are cleared to
        /// match. Archives do not react to the command, so their clients get HistoryChanged here
        /// instead.
        /// </summary>
        public void ClearHistory()
        {
            lock (RefreshManager.Lock)
            {
                ExecuteCommand(KnownCommands.ClearHistory);
                Buffer.History?.Records.Clear();

                //command doesn't have effect at archives, so callback is called manually
                if (IsArchive)
                {
                    ClientsContext.Callbacks.OnCallback(Identifier, CallbackType.HistoryChanged);
                }
            }
        }

        /// <summary>
        /// Returns null when the controller has reported that it has no periphery list object, but
        /// throws when the object should exist and has not been read.
        /// </summary>
        public PeripheryList GetPeripheryList()
        {
            if (Buffer.NotExistingCommunicationObjects.Contains(CommunicationObject.ConnectedPeripheryList))
            {
                return null;
            }

            if (Buffer.PeripheryList == null)
            {
                throw new ConnectionException(InternalError.PeripheryListTableCouldNotBeRead);
            }

            return Buffer.PeripheryList;
        }

        /// <summary>
        /// May return null. Callers such as the archive builder and CanWriteSameApplication treat
        /// that as "no chip information".
        /// </summary>
        public Identification GetIdentificationChip()
        {
            return Buffer.IdentificationChip;
        }

        public string GetIdentificationString()
        {
            return Buffer.IdentificationString;
        }

        public List<ControllerLED> GetLeds()
        {
            if (Buffer.Leds == null) throw new ConnectionException(InternalError.LedsNotInitialized);

            return Buffer.Leds;
        }

        public List<ControllerBreaker> GetBreakers()
        {
            if (Buffer.Breakers == null) throw new ConnectionException(InternalError.BreakersNotInitialized);

            return Buffer.Breakers;
        }

        public SerialNumber GetSerialNumber()
        {
            return Buffer.SerialNumber;
        }

        /// <summary>
        /// Reports only the state kind. The method name and object kept in _state are not exposed
        /// here.
        /// </summary>
        public ConnectionState GetState()
        {
            return _state.ConnectionState;
        }

        /// <summary>
        /// Copies parameters from another connection and returns the objects that could not be
        /// written. Date and Time can be set from the local clock first. The whole copy runs under
        /// RefreshManager.Lock, bracketed by ToggleLogging calls, and the controller mode can be
        /// switched off at the end.
        /// </summary>
        public List<CommunicationObject> CopyParametersFrom(ControllerConnection connection, bool writeAllParameters, bool writeDateTime, bool setControllerModeToOff)
        {
            lock (RefreshManager.Lock)
            {
                ToggleLogging(false);

                var skippedComObjects = new List<CommunicationObject>();
                var writtenComObjects = new List<CommunicationObject>();
                if (writeDateTime)
                {
                    var dateTime = DateTime.Now;

                    var communicationObject = CommunicationObject.Date;
                    try
                    {
                        WriteObject(communicationObject, ((FDate)dateTime).Data);
                        writtenComObjects.Add(communicationObject);
                    }
                    catch
                    {
                        skippedComObjects.Add(communicationObject);
                    }

                    communicationObject = CommunicationObject.Time;
                    try
                    {
                        WriteObject(communicationObject, ((FTime)dateTime).Data);
                        writtenComObjects.Add(communicationObject);
                    }
                    catch
                    {
                        skippedComObjects.Add(communicationObject);
                    }
                }

                foreach (var parameter in SortParametersForCopy(connection.Configuration.ParametersDescription))
                {
                    CopyParameterData(skippedComObjects, connection, parameter, writeAllParameters);
                }

                // Date and Time can also land in the skipped list during the parameter loop,
                // because they are excluded from cloning. Anything already written at the start is
                // removed here. For example, if Date was written from the clock and then skipped
                // as a parameter, it is not reported.
                foreach (var communicationObject in writtenComObjects)
                {
                    skippedComObjects.Remove(communicationObject);
                }

                if (setControllerModeToOff)
                {
                    SetControllerModeToOff();
                }

                ToggleLogging(true);

                return skippedComObjects;
            }
        }

        /// <summary>
        /// Puts the three connection-type parameters first and keeps the source order inside each
        /// group, because GroupBy keeps first-occurrence order and OrderBy is stable. For example,
        /// [A, ConnectionType2, B, ConnectionType1] becomes [ConnectionType2, ConnectionType1, A,
        /// B].
        /// </summary>
        private static IEnumerable<IParameterDescription> SortParametersForCopy(IEnumerable<IParameterDescription> parameters)
        {
            var objectsToCopyFirst = new[] { CommunicationObject.ConnectionType1.Number, CommunicationObject.ConnectionType2.Number, CommunicationObject.ConnectionType3.Number };
            var objectsToCopyFirstList = objectsToCopyFirst.ToList();
            return parameters.GroupBy(parameter => objectsToCopyFirstList.Contains(parameter.Number) ? 0 : 1)
                .OrderBy(group => group.Key)
                .SelectMany(group => group);
        }

        /// <summary>
        /// Returns an empty list unless the remote-control object is described with a binary data
        /// type. Each bit name is paired with the bit of the same index, and BitArray counts bits
        /// from the lowest bit of the first byte. For example, data 0x05 makes bits 0 and 2 true.
        /// </summary>
        public List<RemoteControl> GetRemoteControls()
        {
            var parametersWithBitFormat = Configuration.ValuesDescription.FindComObject((int)CommunicationObject.RemoteControlBinary);
            var result = new List<RemoteControl>();
            if (parametersWithBitFormat != null && DataTypeDescription.IsBinaryDataType(parametersWithBitFormat.DataTypeIdentifier))
            {
                var bitArray = new BitArray(ReadObject(CommunicationObject.RemoteControlBinary));
                for (var i = 0; i < parametersWithBitFormat.BitNames.Count; i++)
                {
                    result.Add(new RemoteControl
                    {
                        Index = (uint)i,
                        Value = bitArray[i],
                        Name = parametersWithBitFormat.BitNames[i],
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Controls with a null Value are left untouched. Each other control sends one command
        /// whose argument is its index ORed with 0x200000 to switch on or 0x100000 to switch off.
        /// For example, index 3 set to true gives 0x200003.
        /// </summary>
        public void SetRemoteControls(IEnumerable<RemoteControl> remoteControls)
        {
            foreach (var remoteControl in remoteControls.Where(remoteControl => remoteControl.Value != null))
            {
                var argument = remoteControl.Index | (remoteControl.Value.Value ? 0x200000u : 0x100000u);
                ExecuteCommand(CommandNumber.RemoteControl, argument);
            }
        }

        /// <summary>
        /// When the controller has an AllowProgramming object, bit 0 of its first byte decides.
        /// Otherwise programming is allowed only when both controller mode (mirror, else legacy)
        /// and RPM (Rpm, else RpmG) are all zero bytes, and a missing object counts as zero.
        /// </summary>
        public bool IsProgrammingAllowed()
        {
            var allowProgrammingData = this.ReadObjectIfExists(CommunicationObject.AllowProgramming);
            if (allowProgrammingData != null && allowProgrammingData.Length > 0)
            {
                return BitsOperator.GetBit(allowProgrammingData[0], 0);
            }

            var controllerModeData = this.ReadObjectIfExists(CommunicationObject.ControllerModeMirror) ?? this.ReadObjectIfExists(CommunicationObject.ControllerModeLegacyValue);
            var rpmData = this.ReadObjectIfExists(CommunicationObject.Rpm) ?? this.ReadObjectIfExists(CommunicationObject.RpmG);
            var isControllerModeOff = controllerModeData?.All(b => b == 0) ?? true;
            var isRpmZero = rpmData?.All(b => b == 0) ?? true;
            return isControllerModeOff && isRpmZero;
        }

        /// <summary>
        /// Returns at once if programming is already allowed. When the AllowProgramming object
        /// exists with bit 1 clear, switching the mode off cannot help, so the request is refused
        /// with ProgrammingNotAllowed.
        /// </summary>
        public void AllowProgramming(IContext context)
        {
            if (IsProgrammingAllowed()) return;

            var allowProgrammingData = this.ReadObjectIfExists(CommunicationObject.AllowProgramming);
            if (allowProgrammingData != null && allowProgrammingData.Length > 0 && !BitsOperator.GetBit(allowProgrammingData[0], 1))
            {
                throw new ConnectionException(InternalError.ProgrammingNotAllowed);
            }

            SetControllerModeToOff();

            IAsyncResult result = null;
            // Asks the client whether to keep waiting; a "no" answer aborts the loop below.
            Func<bool> shouldWaitUntilControllerModeIsOff = () => context.Callbacks.OnYesNoCallback(Identifier, CallbackType.ConnectionShouldWaitForController, true);
            var i = 0;
            // Each pass sleeps one second and then re-reads the conditions. At counter 10 the
            // question is started asynchronously, and a "no" answer throws AcknowledgeNotReceived
            // while a "yes" only clears the handle. At counter 60, reached on about the 61st pass,
            // AcknowledgeTimeout is thrown. The question is asked at most once, because the
            // counter only passes 10 once.
            while (!IsProgrammingAllowed())
            {
                Thread.Sleep(MillisecondsInSecond);
                if (i == AllowProgrammingTimeoutInSeconds) throw new ConnectionException(InternalError.AcknowledgeTimeout);
                if (i == AllowProgrammingCallbackAfterInSeconds) result = shouldWaitUntilControllerModeIsOff.BeginInvoke(null, null);
                if (result != null && result.IsCompleted)
                {
                    if (!shouldWaitUntilControllerModeIsOff.EndInvoke(result)) throw new ConnectionException(InternalError.AcknowledgeNotReceived);
                    result = null;
                }

                i++;
            }
        }

        /// <summary>
        /// "Off" means every byte of the mode object is zero, with the same length as the value
        /// read. The write is skipped when the mode is already off, so an unneeded ControllerMode
        /// write and its read-back thread are avoided.
        /// </summary>
        private void SetControllerModeToOff()
        {
            var controllerMode = ReadObject(CommunicationObject.ControllerMode);
            var controllerModeOff = new byte[controllerMode.Length];
            if (!controllerMode.SequenceEqual(controllerModeOff))
            {
                WriteObject(CommunicationObject.ControllerMode, controllerModeOff);
            }
        }

        /// <summary>
        /// Returns null when the object is absent or empty. Otherwise it returns true only when the
        /// first byte is exactly 1.
        /// </summary>
        public bool? IsPasswordProtectionActive()
        {
            var passwordProtectionData = this.ReadObjectIfExists(CommunicationObject.PasswordProtection);
            if (passwordProtectionData == null || passwordProtectionData.Length == 0) return null;

            return passwordProtectionData[0] == 1;
        }

        public void SetPasswordProtection(bool isProtected)
        {
            WriteObject(CommunicationObject.PasswordProtection, new[] { (byte)(isProtected ? 1 : 0) });
        }

        /// <summary>
        /// Checks in order: controller type, firmware version against the application version,
        /// branch, and then a per-type application check. An unknown controller type, firmware
        /// version or branch does not block the write, and types not listed in the switch are
        /// always allowed.
        /// </summary>
        public bool CanWriteConfiguration(IConfigurationTerminal configuration)
        {
            var controllerType = ControllerDescription?.ControllerType;
            var applicationInfo = configuration.ApplicationInfo;
            // FirmwareVersion?.Equals(...) != false is true when the firmware version is unknown
            // (null) or equal to the application version. It is false only for a known, different
            // version.
            if (!((controllerType == null || controllerType == configuration.ConfigurationVersion.ControllerType) && FirmwareVersion?.Equals(applicationInfo.Version) != false))
            {
                return false;
            }

            var branch = ReadBranch();
            if (!(branch == null || branch == applicationInfo.Branch))
            {
                return false;
            }

            switch (controllerType)
            {
                case ControllerType.IL3:
                    return CanWriteIl3Application((Il3ApplicationType)(byte)applicationInfo.Application);
                case ControllerType.IL4:
                    return CanWriteIl3Application((Il3ApplicationType)(byte)applicationInfo.Application);
                case ControllerType.IM5:
                case ControllerType.DCM4:
                case ControllerType.DCM5:
                    return CanWriteSameApplication(applicationInfo.Application);
                case ControllerType.SIAE:
                case ControllerType.SICOMM4:
                    return CanWriteSameApplication(applicationInfo.Application);
                default:
                    return true;
            }
        }

        private int? ReadBranch()
        {
            // Single throws unless the branch object holds exactly one byte. An absent object
            // gives null, which CanWriteConfiguration treats as matching any branch.
            byte? branchNumber = this.ReadObjectIfExists(CommunicationObject.Branch)?.Single();
            return branchNumber == null ? (int?)null : branchNumber.Value;
        }

        /// <summary>
        /// When the chip is not an Il3Identification there is nothing to compare, so the write is
        /// allowed.
        /// </summary>
        private bool CanWriteSameApplication(int applicationType)
        {
            var il3Identification = GetIdentificationChip() as Il3Identification;
            if (il3Identification != null)
            {
                return il3Identification.ApplicationType == applicationType;
            }

            return true;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the last clause requires both conditions together.
        /// The write is allowed when the types are equal, when the current type is
        /// Il3HighReleasePrepared (which accepts any application), or when the current type is the
        /// nonspecific low-release-prepared one and the new type is IL3AGUhighReleasePrepared.
        /// </summary>
        private bool CanWriteIl3Application(Il3ApplicationType applicationType)
        {
            var il3Identification = GetIdentificationChip() as Il3Identification;
            if (il3Identification == null) return true;

            var currentApplicationType = (Il3ApplicationType)il3Identification.ApplicationType;
            return currentApplicationType == applicationType ||
                   currentApplicationType == Il3ApplicationType.Il3HighReleasePrepared ||
                   currentApplicationType == Il3ApplicationType.IL3AGUlowReleasePreparedNonspecific && applicationType == Il3ApplicationType.IL3AGUhighReleasePrepared;
        }

        /// <summary>
        /// Null for archives and when the firmware version is unknown. Otherwise only major and
        /// minor are compared, so firmware 3.2.1 with configuration 3.2.7 counts as compatible.
        /// </summary>
        public bool? IsConfigurationCompatibleWithFirmware => FirmwareVersion != null && !IsArchive ? FirmwareVersion.Major == Configuration.ApplicationInfo.Version.Major && FirmwareVersion.Minor == Configuration.ApplicationInfo.Version.Minor : (bool?)null;

        /// <summary>
        /// Returns a copy, so callers cannot change the settings this connection uses.
        /// </summary>
        public ConnectionSettings GetConnectionSettings()
        {
            return Settings.Clone();
        }

        public List<IParameterDescription> GetForcedParameters()
        {
            return Buffer.ForcedParameters ?? new List<IParameterDescription>();
        }

        public List<SubstituteSwitch> GetActiveSubstituteSwitches()
        {
            return Buffer.ActiveSubstituteSwitches ?? new List<SubstituteSwitch>();
        }

        /// <summary>
        /// Does nothing once Done. Any client may veto the stop by returning a non-blank reason,
        /// which is passed back in the exception. After Done is set, ManageState rejects every
        /// request until Start.
        /// </summary>
        public void Stop(IContext context)
        {
            if (_state.ConnectionState == ConnectionState.Done) return;

            var reason = ClientsContext.ClientList.OnCanStopConnection(Identifier, context);
            if (!string.IsNullOrWhiteSpace(reason))
            {
                throw new ConnectionException(InternalError.ThereAreStillSomeClientsConnected) { Reason = reason };
            }
            RefreshManager.StopRefreshing();

            SetState(ConnectionState.Done);
        }

        /// <summary>
        /// The field is cleared before the event is set, so the woken thread sees null and exits
        /// instead of writing the code again.
        /// </summary>
        public void StopReenteringAccessCode()
        {
            var tempHandle = _reenterAccessCode;
            _reenterAccessCode = null;
            tempHandle?.Set();
        }

        /// <summary>
        /// Only a connection stopped with Stop can be restarted; in any other state this returns
        /// without effect.
        /// </summary>
        public void Start()
        {
            if (_state.ConnectionState != ConnectionState.Done) return;

            RefreshManager.StartRefreshing();
            SetState(ConnectionState.Connected);
        }

        /// <summary>
        /// These visibility lists come from RefreshManager. They require a loaded configuration,
        /// and a list not yet computed is returned as empty.
        /// </summary>
        public List<CommunicationObject> GetHiddenValues()
        {
            if (!IsConfigurationLoaded) throw new ConnectionException(InternalError.StateInternalError);

            return RefreshManager.HiddenValues ?? new List<CommunicationObject>();
        }

        public List<CommunicationObject> GetHiddenParameters()
        {
            if (!IsConfigurationLoaded) throw new ConnectionException(InternalError.StateInternalError);

            return RefreshManager.HiddenParameters ?? new List<CommunicationObject>();
        }

        public List<Guid> GetHiddenGroupsForSetpoints()
        {
            if (!IsConfigurationLoaded) throw new ConnectionException(InternalError.StateInternalError);

            return RefreshManager.HiddenGroupsForSetpoints ?? new List<Guid>();
        }

        public List<Guid> GetHiddenGroupsForValues()
        {
            if (!IsConfigurationLoaded) throw new ConnectionException(InternalError.StateInternalError);

            return RefreshManager.HiddenGroupsForValues ?? new List<Guid>();
        }

        /// <summary>
        /// Maps a category to a set of descriptions. The ValueStates variants select the same
        /// descriptions as their Values counterparts, but return state bytes instead of values. An
        /// unknown category throws ArgumentOutOfRangeException.
        /// </summary>
        public Dictionary<CommunicationObject, byte[]> GetCommunicationObjectsData(CommunicationObjectCategory category)
        {
            var requestsState = new[]
            {
                CommunicationObjectCategory.ValueStates,
                CommunicationObjectCategory.ValueStatesCategoryI,
                CommunicationObjectCategory.ValueStatesCategoryII,
                CommunicationObjectCategory.ValueStatesCategoryIII,
            };

            IEnumerable<IComObjectDescription> communicationObjects;
            switch (category)
            {
                case CommunicationObjectCategory.ValuesAndParameters:
                    communicationObjects = GetCombinedParametersAndValuesDescriptions();
                    break;
                case CommunicationObjectCategory.Values:
                case CommunicationObjectCategory.ValueStates:
                    communicationObjects = Configuration.ValuesDescription;
                    break;
                case CommunicationObjectCategory.ValuesCategoryI:
                case CommunicationObjectCategory.ValueStatesCategoryI:
                    communicationObjects = Configuration.ValuesDescription.GetValuesByCategory(ValueCategory.First);
                    break;
                case CommunicationObjectCategory.ValuesCategoryII:
                case CommunicationObjectCategory.ValueStatesCategoryII:
                    communicationObjects = Configuration.ValuesDescription.GetValuesByCategory(ValueCategory.Second);
                    break;
                case CommunicationObjectCategory.ValuesCategoryIII:
                case CommunicationObjectCategory.ValueStatesCategoryIII:
                    communicationObjects = Configuration.ValuesDescription.GetValuesByCategory(ValueCategory.Third);
                    break;
                case CommunicationObjectCategory.Parameters:
                    communicationObjects = Configuration.ParametersDescription;
                    break;
                case CommunicationObjectCategory.ParametersP:
                    communicationObjects = Configuration.ParametersDescription.GetParametersByCategory(ParameterCategory.P);
                    break;
                case CommunicationObjectCategory.ParametersR:
                    communicationObjects = Configuration.ParametersDescription.GetParametersByCategory(ParameterCategory.R);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(category), category, null);
            }

            return GetCommunicationObjectsData(communicationObjects.Select(c => (CommunicationObject)c.ComObject.Number), requestsState.Contains(category));
        }

        /// <summary>
        /// Values come first, and a parameter with the same number as a value is dropped, because
        /// the comparer matches by number only.
        /// </summary>
        private IEnumerable<IComObjectDescription> GetCombinedParametersAndValuesDescriptions()
        {
            return Configuration.ValuesDescription.Union(Configuration.ParametersDescription, new ComObjectDescriptionEqualityComparer());
        }

        /// <summary>
        /// Treats descriptions as equal when their numbers match, so Union drops a second
        /// description with the same number.
        /// </summary>
        private class ComObjectDescriptionEqualityComparer : IEqualityComparer<IComObjectDescription>
        {
            public bool Equals(IComObjectDescription x, IComObjectDescription y)
            {
                return x.Number == y.Number;
            }

            public int GetHashCode(IComObjectDescription obj)
            {
                return obj.Number.GetHashCode();
            }
        }

        /// <summary>
        /// Reads only from the buffer, either states or values. Objects with no buffered data are
        /// left out. Entries are added in ascending object number, and duplicate objects in the
        /// input make ToDictionary throw.
        /// </summary>
        public Dictionary<CommunicationObject, byte[]> GetCommunicationObjectsData(IEnumerable<CommunicationObject> communicationObjects, bool getStates = false)
        {
            var getMethod = getStates ? new Func<CommunicationObject, byte[]>(Buffer.GetStateIfExists) : Buffer.GetObjectIfExists;
            return communicationObjects.Select(c => new
            {
                CommunicationObject = c,
                Data = getMethod(c),
            }).Where(p => p.Data != null).OrderBy(p => p.CommunicationObject.Number).ToDictionary(p => p.CommunicationObject, p => p.Data);
        }

        /// <summary>
        /// Throws InitStateNotInitialized until the buffer has been told whether the controller is
        /// in its init state.
        /// </summary>
        public bool IsInInitState()
        {
            if (!Buffer.IsInInitState.HasValue) throw new ConnectionException(InternalError.InitStateNotInitialized);

            return Buffer.IsInInitState.Value;
        }


        internal ConnectionProxy Proxy { get; }
        internal ControllerConnectionBuffer Buffer { get; }

        internal byte? ControllerAddress { get; private set; }
        internal string AccessCode { get; set; }

        /// <summary>
        /// Throws until a communication state has been assigned, since the module version is
        /// carried in it.
        /// </summary>
        internal byte CommunicationModuleVersion
        {
            get
            {
                if (CommunicationState == null) throw new ConnectionException(InternalError.CommunicationStateNotInitialized);

                return CommunicationState.CommunicationModuleVersion;
            }
        }

        internal RefreshManager RefreshManager { get; }

        /// <summary>
        /// Lets the proxy attach this connection's access code to outgoing messages, but only when
        /// both the address and a non-empty code are known.
        /// </summary>
        internal void OnAccessCodesRequired(object sender, AccessCodesRequiredEventArgs e)
        {
            if (ControllerAddress != null && !string.IsNullOrEmpty(AccessCode))
            {
                e.AddAccessCode(ControllerAddress.Value, AccessCode);
            }
        }

        /// <summary>
        /// Order: ManageState first sets the declared state, then the run lock serialises access to
        /// the proxy. The context routes proxy callbacks back through this connection. The lock is
        /// released in finally only after TryEnterRunLock has succeeded, because a failed attempt
        /// throws before the try block.
        /// </summary>
        internal void Run(Action<IContext> action, bool reportProgressAsHistoryLoading = false)
        {
            ManageState(() =>
            {
                TryEnterRunLock();

                try
                {
                    var innerContext = new ControllerConnectionContext(ClientsContext, this, reportProgressAsHistoryLoading);
                    action.Invoke(innerContext);
                }
                finally
                {
                    Monitor.Exit(_runLock);
                }
            });
        }

        /// <summary>
        /// Sets the declared state, runs the action, and falls back to Connected afterwards. A lost
        /// connection is tested before the action. Errors may mark the connection lost and wake the
        /// access-code thread.
        /// </summary>
        internal void ManageState(Action action, CommunicationObject communicationObject = null)
        {
            // Don't set state twice in row
            var stackTrace = new StackTrace();
            // Nested calls are detected by counting ManageState frames on the stack. For example,
            // WriteConfigurationTable calls ManageState, which calls Run, which calls ManageState
            // again. The inner call finds two frames and runs its action directly, so it neither
            // overwrites nor resets the Programming state of the outer call.
            var currentMethod = stackTrace.GetFrame(0).GetMethod();

            var frames = stackTrace.GetFrames();

            if (frames?.Count(frame => frame.GetMethod() == currentMethod) > 1)
            {
                action();
                return;
            }

            if (_state.ConnectionState == ConnectionState.Done)
            {
                throw new ConnectionException(InternalError.RequestCannotBeProcessedWhenConnectionIsDone);
            }

            // Reads the SetState attribute of the nearest calling method, defaulting to Connected.
            GetStateAndMethodName(out var connectionState, out var methodName);

            ControllerConnectionContext innerContext;
            try
            {
                innerContext = new ControllerConnectionContext(ClientsContext, this);

                // Connection requires to test response each time it is opened via opening a declared state in order to detect the re-connection correctly.
                if (_state.ConnectionState == ConnectionState.LostConnection)
                {
                    TestConnectionInner(innerContext, true);
                }

                lock (_manageStateLock)
                {
                    SetState(connectionState, methodName, communicationObject);
                    action();
                }

                // The action can itself drive the state to LostConnection through proxy callbacks.
                // In that case only an AccessRightsNotDefined failure of this probe propagates.
                if (_state.ConnectionState == ConnectionState.LostConnection)
                {
                    TestValidAccessCode(innerContext);
                }
            }
            catch (ConnectionException exception)
            {
                // Internal errors and missing access rights mark the connection lost. Other
                // controller errors mean the controller answered, so the state is left unchanged.
                if (exception.InternalError != null || exception.ControllerError == ControllerError.AccessRightsNotDefined)
                {
                    SetState(ConnectionState.LostConnection, exception: exception);
                }

                if (exception.ControllerError == ControllerError.AccessRightsNotDefined)
                {
                    _reenterAccessCode?.Set();
                }

                throw;
            }
            finally
            {
                lock (_setStateLock)
                {
                    // The state is reset to Connected only if it is still the one this call set.
                    // For example, a programming call that fails with an internal error leaves
                    // LostConnection in place instead of hiding it.
                    if (connectionState == _state.ConnectionState)
                    {
                        SetState(ConnectionState.Connected, communicationObject: communicationObject);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when Equals reports the new state equal to the current one. Clients are
        /// notified and an info line is logged only when the state kind changes; a change of only
        /// the method name or object is logged at debug level.
        /// </summary>
        internal void SetState(ConnectionState state, string methodName = null, CommunicationObject communicationObject = null, ConnectionException exception = null)
        {
            var newState = new ControllerConnectionState(state, methodName, communicationObject);
            lock (_setStateLock)
            {
                if (Equals(_state, newState)) return;

                var oldState = _state;
                _state = newState;

                if (newState.ConnectionState != oldState.ConnectionState)
                {
                    ClientsContext.Callbacks.OnConnectionStateChanged(Identifier, newState.ConnectionState, newState.MethodName, newState.CommunicationObject, exception);
                    _log.Info($"Connection changed state to {_state}");
                }
                else
                {
                    _log.Debug($"Connection changed state to {_state}");
                }
            }

            // Runs after the lock is released and after every accepted change, so the proxy is in
            // programming mode exactly while the state is Programming or ProgrammingFirmware.
            ToggleProgrammingMode(_state.ConnectionState);
        }

        private void ToggleProgrammingMode(ConnectionState state)
        {
            var enable = state == ConnectionState.Programming || state == ConnectionState.ProgrammingFirmware;
            Proxy.ToggleProgrammingMode(enable);
        }

        /// <summary>
        /// Waits 10 seconds for the run lock when the connection is lost and 60 seconds otherwise,
        /// then gives up with ConnectionIsBusy.
        /// </summary>
        private void TryEnterRunLock()
        {
            if (_state.ConnectionState == ConnectionState.LostConnection && Monitor.TryEnter(_runLock, TimeSpan.FromSeconds(RunErrorTimeoutInSeconds))) return;

            if (_state.ConnectionState != ConnectionState.LostConnection && Monitor.TryEnter(_runLock, TimeSpan.FromSeconds(RunTimeoutInSeconds))) return;

            throw new ConnectionException(InternalError.ConnectionIsBusy);
        }

        /// <summary>
        /// Walks up the stack from the caller while frames belong to this assembly, and stops at
        /// the first method carrying SetStateAttribute. For example, WriteFirmware calls
        /// ManageState, which calls this method. Frame 1 is ManageState, and frame 2 is
        /// WriteFirmware, giving ProgrammingFirmware and "WriteFirmware". Without an attribute the
        /// state stays Connected, and methodName is the last method inspected in this assembly.
        /// </summary>
        private static void GetStateAndMethodName(out ConnectionState state, out string methodName)
        {
            state = ConnectionState.Connected;
            methodName = null;
            var stackTrace = new StackTrace();
            var frameIndex = 1;
            MethodBase method = null;
            var assembly = typeof(ControllerConnection).Assembly;
            while (true)
            {
                var currentMethod = method;
                if (currentMethod != null)
                {
                    methodName = currentMethod.Name;
                    var attribute = currentMethod.GetCustomAttributes(typeof(SetStateAttribute), false).OfType<SetStateAttribute>().FirstOrDefault();
                    if (attribute != null)
                    {
                        state = attribute.State;
                        break;
                    }
                }

                method = stackTrace.GetFrame(frameIndex++).GetMethod();
                if (!(method != null && method.DeclaringType != null && method.DeclaringType.Assembly == assembly))
                {
                    break;
                }
            }
        }


        /// <summary>
        /// A client already in the list is not added again.
        /// </summary>
        internal void RegisterClient(Client client)
        {
            if (!ClientsContext.ClientList.Contains(client))
            {
                ClientsContext.ClientList.Add(client);
            }
        }

        internal void UnregisterClient(Client client)
        {
            ClientsContext.ClientList.Remove(client);
        }

        /// <summary>
        /// Raises the callback every time the bit is set, without comparing it to the previous
        /// value.
        /// </summary>
        private void NotifyOnBitSet(bool value, CallbackType callbackType)
        {
            if (value)
            {
                ClientsContext.Callbacks.OnCallback(Identifier, callbackType);
            }
        }

        /// <summary>
        /// Raises start on a false-to-true change and end on true-to-false; an unchanged bit raises
        /// nothing.
        /// </summary>
        private void NotifyOnBitChanged(bool value, bool oldValue, CallbackType start, CallbackType end)
        {
            if (value && !oldValue)
            {
                ClientsContext.Callbacks.OnCallback(Identifier, start);
            }
            else if (!value && oldValue)
            {
                ClientsContext.Callbacks.OnCallback(Identifier, end);
            }
        }

        /// <summary>
        /// A parameter is recorded as skipped when it cannot be read from the source, when writing
        /// it fails, or when the target may not be overwritten. The exception is a substituted
        /// target, which is left out silently. A parameter missing from the target configuration
        /// counts as skipped.
        /// </summary>
        private void CopyParameterData(ICollection<CommunicationObject> skippedComObjects, ControllerConnection sourceConnection, IParameterDescription sourceParameterDescription, bool writeAllParameters)
        {
            int id = sourceParameterDescription.ComObject.Number;

            byte[] sourceData;

            try
            {
                sourceData = sourceConnection.ReadObject((CommunicationObject)id);
            }
            catch
            {
                skippedComObjects.Add((CommunicationObject)id);
                return;
            }

            var targetParameterDescription = Configuration.ParametersDescription.FindComObject((ushort)id);

            if (CanOverwriteDuringBulkChange(sourceParameterDescription, targetParameterDescription, writeAllParameters))
            {
                try
                {
                    WriteObject((CommunicationObject)id, sourceData);
                }
                catch
                {
                    skippedComObjects.Add((CommunicationObject)id);
                }
            }
            else if (targetParameterDescription?.IsSubstituted != true)
            {
                skippedComObjects.Add((CommunicationObject)id);
            }
        }

        /// <summary>
        /// These objects are copied only if the target marks them as restored, never just because
        /// all parameters were requested.
        /// </summary>
        private static bool IsExcludedFromCloning(int communicationNumber)
        {
            return (CommunicationObject)communicationNumber == CommunicationObject.ControllerMode ||
                   (CommunicationObject)communicationNumber == CommunicationObject.Date ||
                   (CommunicationObject)communicationNumber == CommunicationObject.Time;
        }

        /// <summary>
        /// Both descriptions must exist. The target must be restored, or all parameters must be
        /// requested and the object must not be excluded. Decimal places and dimension name must
        /// match, and the target must not be substituted. For example, one decimal place against
        /// two is rejected, so the raw bytes are not written to a parameter with a different scale.
        /// </summary>
        private static bool CanOverwriteDuringBulkChange(IParameterDescription source, IParameterDescription target, bool writeAllParameters)
        {
            if (target == null || source == null) return false;
            if (!(target.IsRestored || (writeAllParameters && !IsExcludedFromCloning(source.Number)))) return false;
            if (target.DecimalPlaces != source.DecimalPlaces || target.Dimension.Name != source.Dimension.Name) return false;

            return !target.IsSubstituted;
        }

        /// <summary>
        /// The code is stored only after the controller accepts it. A code rejected as invalid is
        /// ignored and the previously stored code is kept, while other errors propagate.
        /// </summary>
        internal void WriteAccessCode(string accessCode)
        {
            try
            {
                Run(innerContext => Proxy.WriteAccessCode(ControllerAddress, accessCode, innerContext));
                AccessCode = accessCode;
            }
            catch (ConnectionException e)
            {
                if (e.ControllerError != ControllerError.AccessCodeIsNotValid) throw;
            }
        }

        /// <summary>
        /// Tests the connection while reporting NoConnection.
        /// </summary>
        [SetState(ConnectionState.NoConnection)]
        internal void DetectBaudRate(IContext context)
        {
            ManageState(() => { TestConnection(context); });
        }

        /// <summary>
        /// Tries addresses 1 to 32 in order and keeps the first one that answers. A timeout moves
        /// on to the next address and reports progress out of 32, and any other error stops the
        /// search. If no address answers, ControllerAddressCannotBeDetected is thrown, and
        /// auto-detection is always switched off again.
        /// </summary>
        [SetState(ConnectionState.LocalDetection)]
        internal void DetectControllerAddress()
        {
            ManageState(() =>
            {
                //It's supposed on reset of communication module has been called.
                Run(innerContext =>
                {
                    try
                    {
                        Proxy.ToggleAutoDetection(true);
                        for (byte address = 1; address <= 32; address++)
                        {
                            try
                            {
                                ControllerAddress = address;
                                TestConnectionInner(innerContext, false);
                                return;
                            }
                            catch (ConnectionException e)
                            {
                                if (e.InternalError != InternalError.AcknowledgeTimeout) throw;
                                innerContext.Callbacks.OnProgressChanged(Identifier, 32, (uint)address);
                            }
                        }

                        throw new ConnectionException(InternalError.ControllerAddressCannotBeDetected);
                    }
                    finally
                    {
                        Proxy.ToggleAutoDetection(false);
                    }
                });
            });
        }

        internal void ResetHistoryWindow(History history)
        {
            if (history != null)
            {
                // Places the column count in the upper 16 bits with the lower 16 bits zero. For
                // example, 5 columns give 0x50000, written in BitConverter's machine byte order.
                WriteObject(CommunicationObject.HistoryWindow, BitConverter.GetBytes((uint)history.HistoryDescription.Count() * 0x10000));
            }
        }

        /// <summary>
        /// Applies only to archives with a loaded configuration. Writing a substitution source
        /// copies the data to every substituted parameter whose active switch currently selects
        /// that source. Writing a substituted parameter copies the data back to its currently
        /// selected source. The flag stops the nested WriteObject calls from starting a further
        /// round.
        /// </summary>
        private void SynchronizeSubstitutions(CommunicationObject communicationObject, byte[] data)
        {
            if (_isSynchronizingSubstitutions || !IsArchive || !IsConfigurationLoaded)
            {
                return;
            }

            var parameter = Configuration.ParametersDescription.FindComObject((int)communicationObject);
            if (parameter == null || (!parameter.IsSubstituted && !parameter.IsSubstitution))
            {
                return;
            }

            try
            {
                _isSynchronizingSubstitutions = true;

                var activeSubstitutionSwitches = GetActiveSubstituteSwitches();
                if (parameter.IsSubstitution)
                {
                    foreach (var substituted in parameter.SubstitutedParametersDescription)
                    {
                        var activeSwitch = activeSubstitutionSwitches.FirstOrDefault(s => s.Index == substituted.SubstSwitchNumber);
                        // The switch value is used as an index into the source list. For example,
                        // a switch value of 1 selects the second source, and only a parameter that
                        // is that source propagates its value.
                        if (activeSwitch != null && substituted.SubstSourceParametersDescription.Count > activeSwitch.Value && substituted.SubstSourceParametersDescription[activeSwitch.Value].Number == parameter.Number)
                        {
                            WriteObject((CommunicationObject)substituted.Number, data);
                        }
                    }
                }

                if (parameter.IsSubstituted)
                {
                    var activeSwitch = activeSubstitutionSwitches.FirstOrDefault(s => s.Index == parameter.SubstSwitchNumber);

                    if (activeSwitch != null && parameter.SubstSourceParametersDescription.Count > activeSwitch.Value)
                    {
                        WriteObject((CommunicationObject)parameter.SubstSourceParametersDescription[activeSwitch.Value].Number, data);
                    }
                }
            }
            finally
            {
                _isSynchronizingSubstitutions = false;
            }
        }

        private void TestConnection(IContext context)
        {
            Run(innerContext => TestConnectionInner(context, true));
        }

        /// <summary>
        /// Reads Time as a probe. Any error carrying a controller error code means the controller
        /// answered, so the connection counts as alive. Errors without one, such as timeouts,
        /// propagate. IgmuRequestTimeout counts as alive only when the flag is true, and address
        /// detection passes false.
        /// </summary>
        private void TestConnectionInner(IContext innerContext, bool considerTimeoutIgmuAsConnected)
        {
            try
            {
                Proxy.ReadObject(CommunicationObject.Time, ControllerAddress, innerContext);
            }
            catch (ConnectionException e)
            {
                if (e.ControllerError == null || (!considerTimeoutIgmuAsConnected && e.ControllerError == ControllerError.IgmuRequestTimeout)) throw;
            }
        }

        /// <summary>
        /// Only missing access rights fail this probe; any other error is ignored here.
        /// </summary>
        private void TestValidAccessCode(IContext innerContext)
        {
            try
            {
                Proxy.ReadObject(CommunicationObject.Time, ControllerAddress, innerContext);
            }
            catch (ConnectionException e)
            {
                if (e.ControllerError == ControllerError.AccessRightsNotDefined) throw;
            }
        }

        /// <summary>
        /// The array initializer runs all four copies in order, so each existing object is copied
        /// even after an earlier success. The call fails only when none of them exists. An invalid
        /// access code on the way is reported as the same UserManagementObjectNotFound error.
        /// </summary>
        public void CloneUserManagement(ControllerConnection sourceConnection)
        {
            try
            {
                if (new[]
                {
                    CopyObjectDataIfExist(sourceConnection, CommunicationObject.CloneData),
                    CopyObjectDataIfExist(sourceConnection, CommunicationObject.CloneDataWithCheck),
                    CopyObjectDataIfExist(sourceConnection, CommunicationObject.CloneUserManagement),
                    CopyObjectDataIfExist(sourceConnection, CommunicationObject.CloneUserManagementAliases),
                }.All(b => !b))
                {
                    throw new ConnectionException(InternalError.UserManagementObjectNotFound);
                }
            }
            catch (ConnectionException e) when (e.ControllerError == ControllerError.AccessCodeIsNotValid)
            {
                throw new ConnectionException(InternalError.UserManagementObjectNotFound);
            }
        }

        private bool CopyObjectDataIfExist(ControllerConnection sourceConnection, CommunicationObject communicationObject)
        {
            var cloneData = sourceConnection.ReadObjectIfExists(communicationObject);
            if (cloneData != null)
            {
                WriteObject(communicationObject, cloneData);
                return true;
            }

            return false;
        }

        #region same commands as in GW

        public IEnumerable<TerminalDescription> GetTerminalDescriptions()
        {
            return TerminalDescriptions.Parse(this.ReadObjectIfExists(CommunicationObject.TerminalDescriptions));
        }

        public Dictionary<IComObjectDescription, CommunicationObject.AccessType> GetParametersAndValuesDescriptions(bool skipObjectsWithoutAccessRights)
        {
            // Values come first, then parameters, each mapped to the access rights
            // UserAccessManager grants for it.
            var result = Configuration.ValuesDescription.Cast<IComObjectDescription>().Concat(Configuration.ParametersDescription);
            if (skipObjectsWithoutAccessRights)
            {
                result = result.Where(d => UserAccessManager.GetAccessRights(d) != CommunicationObject.AccessType.None);
            }

            return result.ToDictionary(d => d, UserAccessManager.GetAccessRights);
        }

        public IEnumerable<ICommandDescription> GetCommandDescriptions(bool skipCommandsWithoutAccessRights)
        {
            // Only visible commands are listed, optionally narrowed to those the user may write.
            var result = Configuration.CommandsDescription.Where(description => description.IsVisible);

            if (skipCommandsWithoutAccessRights)
            {
                result = result.Where(UserAccessManager.HasAccessRightToWrite);
            }

            return result;
        }

        /// <summary>
        /// A missing object means compatible, and a non-zero first byte means incompatible.
        /// Otherwise the first four bytes are read as an Int32 and compatibility requires it to be
        /// at most zero. For example, on a little-endian machine bytes 00 00 00 00 give 0
        /// (compatible) and 00 01 00 00 give 256 (incompatible).
        /// </summary>
        public bool IsCompatibleWithCommunicationServer()
        {
            var data = this.ReadObjectIfExists(CommunicationObject.CompatibilityWithCommunicationServer);
            if (data == null) return true;

            var booleanValue = data[0];
            if (booleanValue == 0x00)
            {
                data[0] = 0;
                var number = BitConverter.ToInt32(data, 0);
                return number <= 0;
            }

            return false;
        }

        #endregion


        /// <summary>
        /// Context passed to proxy actions. It wraps the caller's callbacks and copies the caller's
        /// message-retry setting.
        /// </summary>
        private class ControllerConnectionContext : BaseContext
        {
            public ControllerConnectionContext(IContext context, ControllerConnection connection, bool reportProgressAsHistoryLoading = false)
            {
                Callbacks = new ControllerConnectionCallbacks(context, connection, reportProgressAsHistoryLoading);
                IsMessageRetryAllowed = context.IsMessageRetryAllowed;
            }
        }

        /// <summary>
        /// Always reports progress under this connection's identifier, and forces the
        /// history-loading flag when requested. State changes from the proxy are not forwarded
        /// directly but applied through SetState with the current method and object, so clients
        /// hear of them only through SetState's own notification.
        /// </summary>
        private class ControllerConnectionCallbacks : ProxyCallbacks
        {
            private readonly ControllerConnection _connection;
            private readonly bool _reportProgressAsHistoryLoading;

            public ControllerConnectionCallbacks(IContext context, ControllerConnection connection, bool reportProgressAsHistoryLoading)
                : base(context.Callbacks)
            {
                _connection = connection;
                _reportProgressAsHistoryLoading = reportProgressAsHistoryLoading;
            }

            public override void OnProgressChanged(Guid connectionId, uint count, uint actual, bool isHistoryLoading = false)
            {
                isHistoryLoading = isHistoryLoading || _reportProgressAsHistoryLoading;
                base.OnProgressChanged(_connection.Identifier, count, actual, isHistoryLoading);
            }

            public override void OnConnectionStateChanged(Guid connectionId, ConnectionState state, string methodName, CommunicationObject communicationObject, ConnectionException exception)
            {
                _connection.SetState(state, _connection._state.MethodName, _connection._state.CommunicationObject, exception);
            }
        }
    }
}
