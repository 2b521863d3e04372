/*
 * Keeps a buffered copy of a connected controller's state up to date by polling its communication
 * objects on timers. RegisterRefreshes queues refresh actions with intervals taken from the
 * connection settings, and StartRefreshing gives each one a one-shot timer. Each timer callback
 * runs its action under Lock and then re-arms itself, so no two timer-driven actions overlap. The
 * configuration refresh compares the controller's configuration length and CRC with the last
 * recorded pair, and the communication state word decides which parameters, history, periphery and
 * alarm data to re-read. Changed objects flow from RefreshCommunicationObject into
 * OnCommunicationObjectsChanged, which raises client callbacks and cascades into visibility,
 * status word, LED, breaker and init-state refreshes unless _suppressCallbacksDuringInitialization
 * is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenteVo.Communication.ConnectionManager.Breakers;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.ConnectionManager.Database;
using System.IO;
using FenteVo.Communication.ConnectionManager.HistoryLoading;
using FenteVo.Communication.ConnectionManager.LEDs;
using FenteVo.Communication.ConnectionManager.Settings;
using FenteVo.Communication.ConnectionManager.Visibility;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using log4net;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.ConnectionManager
{
    internal partial class RefreshManager
    {
        /// <summary>
        /// Used as the timer period. A period of -1 ms disables periodic signalling, so each timer
        /// fires once and Refresh re-arms it only after the action has finished, which keeps a slow
        /// action from stacking up overlapping callbacks.
        /// </summary>
        private static readonly TimeSpan DoNotRepeat = TimeSpan.FromMilliseconds(-1);
        private readonly ILog _log;
        private readonly ControllerConnection _connection;
        private readonly ControllerConnectionBuffer _buffer;
        private readonly ControllerBreakersConverter _breakersConverter = new ControllerBreakersConverter();
        private readonly List<RefreshData> _refreshes = new List<RefreshData>();
        /// <summary>
        /// Configuration table length and CRC last recorded. They are compared with fresh readings
        /// by CanReuseBufferedConfiguration and RefreshConfiguration, and they also key the
        /// persistent history holder and the saved archive.
        /// </summary>
        private uint? _lastConfigurationCrc;
        private uint? _lastConfigurationLength;
        /// <summary>
        /// Last computed group visibility. While it is null, the four Hidden* properties below
        /// return null as well.
        /// </summary>
        private GroupsVisibilityInfo _lastGroupsVisibilityInfo;
        /// <summary>
        /// Parameter objects whose change makes OnCommunicationObjectsChanged re-run
        /// RefreshVisibility. While this set is null, parameter changes never re-evaluate
        /// visibility from there.
        /// </summary>
        private HashSet<CommunicationObject> _parametersInvolvedInVisibilityEvaluation;
        /// <summary>
        /// Checked by each timer callback both before and after taking Lock, so callbacks already
        /// queued when StopRefreshing ran do nothing and do not re-arm.
        /// </summary>
        private bool _isRefreshing;
        /// <summary>
        /// While set, the refresh methods still update the buffer but raise no client callbacks,
        /// and RefreshLeds does not go on into RefreshBreakers.
        /// </summary>
        private bool _suppressCallbacksDuringInitialization;
        private HistoryFromPersistentStorage _historyFromPersistentStorage;

        /// <summary>
        /// Serializes every timer-driven refresh action. It also guards the timers during start,
        /// stop and re-arming.
        /// </summary>
        public object Lock { get; } = new object();
        public HashSet<CommunicationObject> ValuesInvolvedInVisibilityEvaluation { get; private set; }
        private ICallbacks Callbacks => _connection.ClientsContext.Callbacks;
        /// <summary>
        /// Each of these four properties forwards a list from the last visibility result and yields
        /// null when no visibility has been computed.
        /// </summary>
        public List<CommunicationObject> HiddenValues => _lastGroupsVisibilityInfo?.HiddenValues;
        public List<CommunicationObject> HiddenParameters => _lastGroupsVisibilityInfo?.HiddenParameters;
        public List<Guid> HiddenGroupsForSetpoints => _lastGroupsVisibilityInfo?.HiddenGroupsForSetpoints;
        public List<Guid> HiddenGroupsForValues => _lastGroupsVisibilityInfo?.HiddenGroupsForValues;
        internal BackgroundHistoryLoader BackgroundHistoryLoader { get; }

        public RefreshManager(ControllerConnection connection)
        {
            _connection = connection;
            _buffer = connection.Buffer;
            // Wraps the class logger so that each entry carries this connection's identifier.
            _log = new LogWithConnectionId(LogManager.GetLogger(typeof(RefreshManager)), _connection.Identifier);
            // The loader receives LoadHistory and SaveHistory as delegates. Loading therefore goes
            // through this class's settings checks, and the loaded result is written into the
            // buffer.
            BackgroundHistoryLoader = new BackgroundHistoryLoader(LoadHistory, SaveHistory, _connection);
        }

        /// <summary>
        /// Returns true only when a configuration is loaded and the controller reports a non-null
        /// length and CRC that are equal to the last recorded pair, meaning the buffered
        /// configuration still matches the device.
        /// </summary>
        private bool CanReuseBufferedConfiguration()
        {
            if (!_connection.IsConfigurationLoaded)
                return false;

            // Null for the CRC width lets GetConfigurationCrc try the 32-bit CRC first and fall
            // back to the 16-bit one.
            GetConfigurationLengthAndCrc(null, out var length, out var crc);

            return length.HasValue &&
                   length == _lastConfigurationLength &&
                   crc.HasValue &&
                   crc == _lastConfigurationCrc;
        }

        /// <summary>
        /// Keeps the existing persistent-history holder when it matches the recorded CRC and
        /// length. A new holder is created only when history loading is allowed and there is no
        /// matching holder.
        /// </summary>
        private void LoadHistoryFromPersistentStorageIfNeeded()
        {
            if (!CanLoadHistory())
                return;

            if (_historyFromPersistentStorage?.IsValidForConfiguration(_lastConfigurationCrc, _lastConfigurationLength) == true)
                return;

            _historyFromPersistentStorage = new HistoryFromPersistentStorage(_connection, _lastConfigurationCrc, _lastConfigurationLength);
        }

        private void RefreshFirmwareVersion()
        {
            var firmwareVersionAsStringBytes = _connection.ReadObjectIfExists(CommunicationObject.FirmwareVersionText);
            // The text form is optional. When the object is absent, FirmwareVersionAsString
            // becomes null.
            var firmwareVersionAsString = firmwareVersionAsStringBytes != null ? new ShortString() : null;
            firmwareVersionAsString?.ReadParameter(firmwareVersionAsStringBytes);
            _buffer.FirmwareVersionAsString = firmwareVersionAsString?.ToString();

            var major = _connection.ReadObjectIfExists(CommunicationObject.SwVersion);
            // With no major version object, the listed controller types leave FirmwareVersion as
            // it was. Every other type falls through to the older one-byte version object below.
            if (major == null)
            {
                switch (_connection.ControllerDescription.ControllerType)
                {
                    case ControllerType.InteliLite3:
                    case ControllerType.InteliNano3:
                    case ControllerType.InteliMains3:
                    case ControllerType.InteliMains3CU:
                    case ControllerType.InteliAMF3:
                        // Firmware version in these devices cannot be read via CommunicationState
                        return;
                }
            }

            if (major != null)
            {
                // Major and patch version each come from the first two bytes of their own object.
                var minor = _connection.ReadObjectIfExists(CommunicationObject.SwPatchVersion);
                _buffer.FirmwareVersion = new ApplicationVersion(
                    BitConverter.ToUInt16(major, 0),
                    BitConverter.ToUInt16(minor, 0));
            }
            else
            {
                // The older object must be exactly one byte long. A missing object clears the
                // version, and any other length is treated as corrupted configuration.
                var version = _connection.ReadObjectIfExists(CommunicationObject.SwVersionOld);
                if (version == null)
                    _buffer.FirmwareVersion = null;
                else if (version.Length == 1)
                    _buffer.FirmwareVersion = new ApplicationVersion(version[0]);
                else
                    throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.SwVersionOld);
            }
        }

        [SetState(ConnectionState.Initialization)]
        private void InitializeConfiguration(
            byte[] configurationData,
            uint? crc,
            uint? length)
        {
            // The raw bytes are stored and the parsed configuration is cleared before the settings
            // check. Because of this order, no stale parsed configuration remains even when
            // configuration handling is disabled.
            _buffer.ConfigurationData = configurationData;
            _buffer.Configuration = null;

            if (!_connection.Settings.GetValue(s => s.IsConfigurationEnabled))
                return;

            // Initialization runs through ManageState with the same data, CRC and length.
            _connection.ManageState(() => Initialize(configurationData, crc, length), null);
        }

        private bool IsSupportedCrc32Bit()
        {
            // Requires a loaded configuration. The controller type and the terminal configuration
            // format together decide whether the 32-bit CRC object can be used.
            var configurationVersion = _connection.Configuration.ConfigurationVersion;
            return ConfigurationTableLoader.IsSupportedCrc32Bit(configurationVersion.ControllerType, configurationVersion.ConfigFormatTerminal);
        }

        /// <summary>
        /// Saves an archive without logs, keyed by controller type, serial number, configuration
        /// CRC and length. It does so only for a live, non-archive connection that has a loaded
        /// configuration, a known description and a recorded CRC and length. Any failure is logged
        /// as a warning and swallowed, so callers never see an exception from this method.
        /// </summary>
        public void SaveArchiveToPersistentStorage()
        {
            try
            {
                if (_connection.IsConfigurationLoaded && !_connection.IsArchive && _buffer.ControllerDescription != null && _lastConfigurationCrc.HasValue && _lastConfigurationLength.HasValue)
                {
                    Stream archiveStream = _connection.GetBinaryArchive(ArchiveContentType.ArchiveWithoutLogs, false);
                    PersistentStorageHelper.SaveArchive(_buffer.ControllerDescription.ControllerType, _buffer.SerialNumber, (uint)_lastConfigurationCrc, (uint)_lastConfigurationLength, _connection.Configuration.ApplicationInfo, _buffer.IdentificationChip, archiveStream);
                }
            }
            catch (Exception e)
            {
                _log.Warn("SaveArchiveToPersistentStorage() failed!", e);
            }
        }

        private void RefreshConfigurationAndStates()
        {
            // Configuration is refreshed first, so that both states are read against the current
            // configuration. The communication state step is skipped when
            // IsConnectionStateCorrupted returns true.
            RefreshConfiguration();
            if (!IsConnectionStateCorrupted())
                RefreshCommunicationState();
            RefreshControllerState();
        }

        private bool IsIL3Family()
        {
            // Controller types missing from both lists throw NotImplementedException instead of
            // returning false. A new controller type must therefore be added to one of the two
            // groups.
            switch (_connection.ControllerDescription.ControllerType)
            {
                case ControllerType.InteliLite3:
                case ControllerType.InteliNano3:
                case ControllerType.InteliMains3:
                case ControllerType.InteliMains3CU:
                case ControllerType.InteliGen3:
                case ControllerType.InteliAMF3:
                case ControllerType.InteliGC3:
                case ControllerType.InteliGL3:
                    return true;
                case ControllerType.ProtectionController:
                case ControllerType.InteliVision5:
                case ControllerType.InteliVision8:
                case ControllerType.InteliLite:
                case ControllerType.InteliNano:
                case ControllerType.InteliMains:
                case ControllerType.InteliLiteAMF8:
                case ControllerType.InteliLiteGen8:
                case ControllerType.InteliLiteMains7:
                case ControllerType.MicroControllerUnit:
                case ControllerType.InteliCompactNt:
                case ControllerType.InteliGenNt:
                case ControllerType.InteliAMFNT:
                case ControllerType.InteliMCBNT:
                    return false;
                default:
                    throw new NotImplementedException("Unknown controller type");
            }
        }

        public void RefreshConfiguration(
            byte[] configurationData = null,
            Guid clientWhoChangedConfiguration = default(Guid))
        {
            if (!_connection.Settings.GetValue(s => s.IsConfigurationEnabled))
                return;

            // The CRC width can only be decided once a configuration is loaded. Before that, null
            // lets GetConfigurationCrc try the 32-bit CRC and then the 16-bit one.
            bool? use32BitCrc = _connection.IsConfigurationLoaded ? (bool?)IsSupportedCrc32Bit() : null;

            GetConfigurationLengthAndCrc(use32BitCrc, out var length, out var crc);

            // For the one controller type named here, a missing length is tolerated, and only a
            // CRC change triggers reinitialization. Example: last length 1200, new length null,
            // same CRC means no reinitialization for that type, but reinitialization for any other
            // type.
            bool lengthIsNullAndDeviceIsInteliVision5 = !length.HasValue && _connection.ControllerDescription.ControllerType == ControllerType.InteliVision5;

            // A differing CRC or length reinitializes with the given configuration data and then
            // notifies clients. The notification passes on the client that caused the change,
            // which is an empty Guid by default.
            if (_lastConfigurationCrc != crc || (_lastConfigurationLength != length && !lengthIsNullAndDeviceIsInteliVision5))
            {
                Initialize(configurationData, crc, length);
                Callbacks.OnCallback(_connection.Identifier, CallbackType.ConfigurationChanged, clientWhoChangedConfiguration);
            }
        }

        private void RefreshUserManagementForCloning()
        {
            // Each clone object goes through RefreshCommunicationObject, so an object found absent
            // is remembered and skipped on later passes.
            RefreshCommunicationObject(CommunicationObject.CloneData);
            RefreshCommunicationObject(CommunicationObject.CloneDataWithCheck);
            RefreshCommunicationObject(CommunicationObject.CloneUserManagement);
            RefreshCommunicationObject(CommunicationObject.CloneUserManagementAliases);
        }

        private void GetConfigurationLengthAndCrc(bool? use32BitCrc, out uint? length, out uint? crc)
        {
            // Reads the length, then the CRC, then the length again, and repeats until both length
            // readings agree, so the CRC is paired with a length that held steady while it was
            // read. Example: 1000, CRC, 1040 loops again; 1040, CRC, 1040 ends the loop.
            do
            {
                length = GetConfigurationLength();
                crc = GetConfigurationCrc(use32BitCrc);
            } while (length != GetConfigurationLength());
        }

        private uint? GetConfigurationLength()
        {
            var data = _connection.ReadObjectIfExists(CommunicationObject.ConfigurationTableLength, ControllerError.CommObjNotAvailable);
            // The object is optional. Null is returned when it is absent; otherwise the first four
            // bytes are read as an unsigned integer.
            return data == null ? (uint?) null : BitConverter.ToUInt32(data, 0);
        }

        private uint? GetConfigurationCrc(bool? use32BitCrc)
        {
            uint? crc = null;

            // Null or true tries the 32-bit CRC object first, while false goes straight to the
            // 16-bit one. The 16-bit object is also the fallback when the 32-bit one yields
            // nothing, so the result is null only when neither object exists.
            if (use32BitCrc != false)
            {
                var crc32Data = _connection.ReadObjectIfExists(CommunicationObject.ConfigurationTableCrc32, ControllerError.CommObjNotAvailable);
                if (crc32Data != null)
                    crc = BitConverter.ToUInt32(crc32Data, 0);
            }
            
            if (!crc.HasValue)
            {
                var crc16Data = _connection.ReadObjectIfExists(CommunicationObject.ConfigurationTableCrc16, ControllerError.CommObjNotAvailable);
                // A 16-bit CRC is widened to uint. It stays comparable with the stored value only
                // as long as the same width is read each time.
                if (crc16Data != null)
                    crc = BitConverter.ToUInt16(crc16Data, 0);
            }

            return crc;
        }

        private CommunicationState ReadCommunicationState()
        {
            // The state word is read with ReadObject rather than ReadObjectIfExists and is decoded
            // from its first four bytes.
            return CommunicationState.Load(BitConverter.ToUInt32(_connection.ReadObject(CommunicationObject.CommunicationState), 0));
        }

        public void RefreshCommunicationState(bool internalInitialization = false)
        {
            // With internalInitialization true, the state is only read and stored, and none of its
            // flags trigger any refresh.
            var State = ReadCommunicationState();

            if (!internalInitialization)
            {
                // While the controller reports that it is initializing, the state is polled in a
                // tight loop and published after every read. Once that ends, the configuration is
                // reinitialized from the buffered configuration data with no CRC or length, and
                // the flag-driven refreshes are skipped for this pass.
                if (State.IsInitializing)
                {
                    _connection.CommunicationState = State;
                    do
                    {
                        State = ReadCommunicationState();
                        _connection.CommunicationState = State;
                    } while (State.IsInitializing);
                    Initialize(_connection.ConfigurationData, null, null, true);
                    return;
                }
                else
                {
                    // Each flag triggers only its matching re-read. Forced parameters and
                    // substitute switches depend on parameter data, so they are re-read when
                    // either parameter category changed.
                    if (State.IsNewHistoryRecord)
                        RefreshHistory();
                    if (State.IsPParameterChanged)
                        RefreshParametersP();
                    if (State.IsRParameterChanged)
                        RefreshParametersR();
                    if (State.IsPParameterChanged || State.IsRParameterChanged)
                    {
                        RefreshForcedParameters();
                        RefreshActiveSubstituteSwitches();
                    }
                    if (State.IsExtendedModulesChanged)
                        RefreshPeripheryList();
                    // One call covers three flags and is told whether to re-read the alarm lists
                    // and the diagnostic codes. When only the new-record flag is set, nothing is
                    // re-read and the buffered data is parsed again.
                    if (State.IsAlarmListChanged || State.IsNewAlarmListRecord || State.IsDiagnosticCodesChanged)
                        RefreshAlarmList(State.IsAlarmListChanged, State.IsDiagnosticCodesChanged);
                }
            }

            // Published last, after all dependent refreshes, so the stored state matches the flags
            // those refreshes acted on.
            _connection.CommunicationState = State;
        }

        private void RefreshControllerState()
        {
            if (!_connection.IsConfigurationLoaded)
                return;

            var controllerStateData = _connection.ReadObjectIfExists(CommunicationObject.ControllerState);
            // A missing object sets the controller state to null.
            var controllerState = controllerStateData == null ? null : ControllerState.Load(BitConverter.ToUInt32(controllerStateData, 0));

            _connection.ControllerState = controllerState;
        }

        private void SaveHistory(History history)
        {
            // Used by the background loader as its callback for storing the loaded history in the
            // buffer.
            _buffer.History = history;
        }

        private History LoadHistory(HistoryFromPersistentStorage historyFromPersistentStorage, CancellationToken cancellationToken)
        {
            // Returns null when loading is not allowed or when the loader signals cancellation.
            // Any other exception from the loader propagates to the caller.
            if (CanLoadHistory())
            {
                try
                {
                    return new HistoryLoader(_connection, historyFromPersistentStorage, cancellationToken).Load();
                }
                catch (LoadingCancelledException)
                {
                }
            }

            return null;
        }

        private bool CanLoadHistory()
        {
            return _connection.IsConfigurationLoaded &&
                   _connection.Settings.GetValue(s => s.IsHistoryEnabled);
        }

        private void RefreshHistory()
        {
            if (!_connection.IsConfigurationLoaded ||
                !_connection.Settings.GetValue(s => s.IsHistoryEnabled))
            {
                return;
            }

            var history = _buffer.History;
            // The history window is reset before the new records are read, even when no history
            // has been loaded yet.
            _connection.ResetHistoryWindow(history);

            var data = _connection.ReadObject(CommunicationObject.NewHistoryRecords);

            if (history == null)
                // History is not loaded because of
                // the error in the archive of log.
                return;

            // The append runs under the buffer lock, so other code that takes that lock sees the
            // history either before or after it. Any parse error is turned into a
            // corrupted-configuration exception.
            lock (_buffer.Lock)
            {
                try
                {
                    history.AppendNewer(data);
                }
                catch (Exception e)
                {
                    throw new ConnectionException(InternalError.ConfigurationCorrupted,
                        CommunicationObject.NewHistoryRecords, e);
                }
            }
        }

        private void RefreshIdentificationString()
        {
            // The buffered copy is refreshed first and then decoded from the buffer as ASCII, cut
            // at the null terminator.
            RefreshCommunicationObject(CommunicationObject.ControllerIdentificationString);
            try
            {
                var bytes = _buffer.GetObjectIfExists(CommunicationObject.ControllerIdentificationString);
                if (bytes == null)
                    return;
                var identificationString = System.Text.Encoding.ASCII.GetString(bytes, 0, bytes.Length).TrimNullTerminated();
                _buffer.IdentificationString = identificationString;
            }
            catch (Exception e)
            {
                throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.ControllerIdentificationString, e);
            }
        }

        private void InitializeIdentificationChip()
        {
            // Only the two listed lengths are accepted. Any other length makes
            // RefreshCommunicationObject throw InvalidDataLength.
            RefreshCommunicationObject(CommunicationObject.IdentificationChip, new[] {68, 40});
            try
            {
                var bytes = _buffer.GetObjectIfExists(CommunicationObject.IdentificationChip);
                // The controller description picks the identification format. Without it, or
                // without data, the chip stays as it was.
                if (bytes == null || _buffer.ControllerDescription == null)
                    return;

                var identification = Identification.CreateIdentification(_buffer.ControllerDescription.ControllerType);
                identification.Load(bytes);
                _buffer.IdentificationChip = identification;
            }
            catch (Exception e)
            {
                throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.IdentificationChip, e);
            }
        }

        private void RefreshPeripheryList()
        {
            if (!_connection.IsConfigurationLoaded)
                return;

            // Length is checked by PeripheryList's predicate because this object has no fixed set
            // of valid sizes.
            RefreshCommunicationObject(CommunicationObject.ConnectedPeripheryList, null, PeripheryList.CheckDataLength);
            try
            {
                var bytes = _buffer.GetObjectIfExists(CommunicationObject.ConnectedPeripheryList);
                if (bytes != null)
                {
                    // Module names from the database are keyed by module type and passed to the
                    // loader together with the raw list.
                    var modulesNames =
                        DatabaseFacade.GetModules().ToDictionary(m => m.Type, m => m.Name);
                    _buffer.PeripheryList = PeripheryList.Load(bytes, modulesNames);
                }
            }
            catch (Exception e)
            {
                throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.ConnectedPeripheryList, e);
            }
        }

        private void RefreshLeds()
        {
            if (!_connection.IsConfigurationLoaded)
                return;

            var data = GetLedsComObjectData();
            if (data == null)
                return;

            // The old value is only used to tell a first load from a later one.
            var oldLeds = _buffer.Leds;

            try
            {
                // The LED entity is built from the controller type and the loaded application
                // info, then parsed from the raw state bytes.
                var leds = new FenteVo.Controller.Entities.LEDs(_buffer.ControllerDescription.ControllerType, _buffer.Configuration.ApplicationInfo);
                leds.Load(new MemoryStream(data));
                _buffer.Leds = ControllerLEDsConverter.Convert(leds);
            }
            catch (Exception e)
            {
                throw new ConnectionException(InternalError.ConfigurationCorrupted, e);
            }

            // A callback and a breaker refresh follow only a later load made outside
            // initialization. The first load stays silent.
            if (!_suppressCallbacksDuringInitialization && oldLeds != null)
            {
                Callbacks.OnCallback(_connection.Identifier, CallbackType.LEDsRefreshed, Guid.Empty);
                RefreshBreakers();
            }
        }

        private byte[] GetLedsComObjectData()
        {
            // Legacy types assemble the LED state from several buffered objects, putting one
            // filler byte in place of each missing object. Newer types read a single state object
            // straight from the device, and any other type throws ArgumentException.
            switch (_buffer.ControllerDescription.ControllerType)
            {
                case ControllerType.InteliLiteAMF8:
                case ControllerType.InteliLiteGen8:
                case ControllerType.InteliLiteMains7:
                    // These objects are taken from the buffer, not read from the device, so they
                    // reflect the last refresh of each object.
                    return FenteVo.Controller.Entities.LEDs.LegacyStatesCommunicationObjects
                        .Select(_buffer.GetObjectIfExists)
                        .SelectMany(d => d ?? new byte[]{255})
                        .ToArray();

                case ControllerType.ProtectionController:
                case ControllerType.InteliLite:
                case ControllerType.InteliLite3:
                case ControllerType.InteliNano:
                case ControllerType.InteliNano3:
                case ControllerType.InteliMains:
                case ControllerType.InteliMains3:
                case ControllerType.InteliMains3CU:
                case ControllerType.InteliGen3:
                case ControllerType.InteliAMF3:
                case ControllerType.InteliGC3:
                case ControllerType.InteliGL3:
                    return _connection.ReadObjectIfExists(FenteVo.Controller.Entities.LEDs.StatesCommunicationObject);

                default:
                    throw new ArgumentException($"Unsupported controller type {_buffer.ControllerDescription.ControllerType}.");
            }
        }

        private void RefreshStatusDW()
        {
            if (!_connection.IsConfigurationLoaded)
                return;

            // The status word is read straight from the device, and a missing object clears it.
            // Breakers are recomputed only when breaker-related bits differ between the old and
            // new words.
            var oldStatusDW = _buffer.StatusDW;

            var data = _connection.ReadObjectIfExists(CommunicationObject.StatusDW);
            _buffer.StatusDW = data == null ? null : StatusDW.Load(BitConverter.ToUInt32(data, 0));

            if (BreakersChangeDetector.BreakersRelatedBitsChanged(oldStatusDW, _buffer.StatusDW))
                RefreshBreakers();
        }

        private void RefreshBreakers()
        {
            // Loaded configuration, LEDs and a known init state are all required because all three
            // feed the breakers converter.
            if (!_connection.IsConfigurationLoaded || _buffer.Leds == null || _buffer.IsInInitState == null)
                return;

            // Every LED state object and the status word are re-read into the buffer first. A
            // changed object notifies OnCommunicationObjectsChanged, which can re-enter the LED
            // and status word refreshes before the conversion below.
            foreach (var communicationObject in FenteVo.Controller.Entities.LEDs.AllStatesCommunicationObjects.Concat(CommunicationObject.StatusDW))
                RefreshCommunicationObject(communicationObject);

            var oldBreakers = _buffer.Breakers;
            // IsInInitState.Value is safe to take here because the guard above returned early when
            // it was null.
            _buffer.Breakers = _breakersConverter.Convert(_buffer.Leds, _buffer.StatusDW, _buffer.Configuration.ApplicationInfo.Branch, _buffer.IsInInitState.Value);

            if (!_suppressCallbacksDuringInitialization)
            {
                // Clients are notified only when a previous breaker set existed and the new one
                // differs, so the first computation stays silent.
                if (oldBreakers != null && BreakersChangeDetector.BreakersChanged(oldBreakers, _buffer.Breakers))
                    Callbacks.OnCallback(_connection.Identifier, CallbackType.BreakersRefreshed, Guid.Empty);
            }
        }

        private void RefreshAlarmList(bool isAlarmListChanged, bool areDiagnosticCodesChanged)
        {
            if (!_connection.IsConfigurationLoaded)
                return;

            if (isAlarmListChanged)
            {
                // Both the extended and the standard list are re-read, each limited to its own
                // allowed sizes. Parsing below prefers the extended list.
                RefreshCommunicationObject(CommunicationObject.AlarmListExtended, CommunicationObjectSize.ExtendedAlarmListSizes);
                RefreshCommunicationObject(CommunicationObject.AlarmList, CommunicationObjectSize.StandardAlarmListSizes);
            }
            if (areDiagnosticCodesChanged)
                RefreshCommunicationObject(CommunicationObject.DiagnosticCodes);

            // In case of exception during refreshing of DiagnosticCodes, the error could be written to the log.
            if (!_connection.IsConfigurationLoaded)
                return;

            try
            {
                // The extended list wins when both are buffered. With neither, the buffered alarm
                // list is left unchanged.
                var alarmListData = _buffer.GetObjectIfExists(CommunicationObject.AlarmListExtended) ??
                                    _buffer.GetObjectIfExists(CommunicationObject.AlarmList);
                if (alarmListData == null)
                    return;

                var alarmList = new AlarmList(_connection.Configuration);
                alarmList.Load(alarmListData);

                // Diagnostic codes are merged in only for a non-unified alarm list.
                if (!alarmList.IsUnifiedAlarmList)
                    alarmList.LoadDiagnosticCodes(_buffer.GetObjectIfExists(CommunicationObject.DiagnosticCodes));

                _buffer.AlarmList = alarmList;
            }
            catch (Exception e)
            {
                throw new ConnectionException(InternalError.ConfigurationCorrupted, e);
            }
        }

        private void InitializeSerialNumber()
        {
            RefreshCommunicationObject(CommunicationObject.SerialNumber);
            try
            {
                var bytes = _buffer.GetObjectIfExists(CommunicationObject.SerialNumber);
                if (bytes == null)
                    return;
                // The first four bytes become the serial number.
                _buffer.SerialNumber = (SerialNumber)BitConverter.ToUInt32(bytes, 0);
            }
            catch (Exception e)
            {
                throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.SerialNumber, e);
            }
        }

        private void RefreshBrandedProduct()
        {
            try
            {
                // BrandedProduct is built even when the object is absent and bytes is null. Only
                // an ArgumentException from its constructor becomes corrupted configuration; other
                // exceptions pass through unchanged.
                var bytes = _connection.ReadObjectIfExists(CommunicationObject.FenteVoStandardProduct, ControllerError.CommObjNotAvailable);
                _buffer.BrandedProduct = new BrandedProduct(bytes);
            }
            catch (ArgumentException e)
            {
                throw new ConnectionException(
                    InternalError.ConfigurationCorrupted,
                    CommunicationObject.FenteVoStandardProduct,
                    e);
            }
        }

        public void RefreshControllerDescription()
        {
            // More than one matching description throws. No match stores null, and the event still
            // fires whenever the method does not throw.
            var controllerDescriptions = GetControllerDescriptions().ToArray();
            if (controllerDescriptions.Length > 1)
                throw new ConnectionException(InternalError.UnknownControllerType);

            _buffer.ControllerDescription = controllerDescriptions.SingleOrDefault();
            ControllerDescriptionRefreshed?.Invoke(this, new ControllerDescriptionRefreshedEventArgs(_connection));
        }

        private IEnumerable<ControllerDescription> GetControllerDescriptions()
        {
            var controllerDescriptions = DatabaseFacade.GetControllerDescriptions();

            // To be able to distinguish between several types with the same
            // Controller Type:
            var firmwareControllerIdData = _connection.ReadObjectIfExists(CommunicationObject.ControllerFirmwareIdentificaton);
            // A firmware identification object, when present, must hold exactly one byte, because
            // Single throws otherwise, and that byte selects descriptions by controller type
            // directly.
            if (firmwareControllerIdData != null)
            {
                ControllerType firmwareId = (ControllerType)firmwareControllerIdData.Single();
                return controllerDescriptions.Where(d => d.ControllerType == firmwareId);
            }
            else
            {
                // This branch matches by the controller id from the communication state, so that
                // state must have been read before this call.
                var matchingCommunicationStateIdentificationControllers = controllerDescriptions
                    .Where(c => c.CommunicationStateIdentification == _connection.CommunicationState.ControllerId)
                    .ToArray();

                // CommonObject Controller Type is filled
                // according to Communication State Identification value in database.
                // The values are used also for distinguishing between types identically
                // identified by Controller Type
                if (matchingCommunicationStateIdentificationControllers.Any(d => d.ControllerTypeValue.HasValue))
                {
                    var controllerTypeData = _connection.ReadObjectIfExists(CommunicationObject.ControllerType);
                    // Without the controller type object, only descriptions whose
                    // ControllerTypeError is true match. Otherwise the first two bytes must equal
                    // ControllerTypeValue; for example, bytes 0x0A 0x00 on a little-endian machine
                    // select value 10.
                    Func<ControllerDescription, bool> deviceSemanticallyEquals =
                        controllerTypeData == null
                            ? (Func<ControllerDescription, bool>)(d => d.ControllerTypeError == true)
                            : d => d.ControllerTypeValue == BitConverter.ToUInt16(controllerTypeData, 0);
                    return matchingCommunicationStateIdentificationControllers.Where(deviceSemanticallyEquals);
                }
                else
                {
                    return matchingCommunicationStateIdentificationControllers;
                }
            }
        }

        public event EventHandler<ControllerDescriptionRefreshedEventArgs> ControllerDescriptionRefreshed;

        private void RefreshForcedParameters()
        {
            if (!_connection.IsConfigurationLoaded)
                return;

            // The previous raw bytes are captured before the refresh replaces them, so an
            // unchanged object can be detected and skipped.
            var oldForcedParametersStates = _buffer.GetObjectIfExists(CommunicationObject.ForcedParametersStates);

            RefreshCommunicationObject(CommunicationObject.ForcedParametersStates);
            try
            {
                var forcedParametersStates = _buffer.GetObjectIfExists(CommunicationObject.ForcedParametersStates);
                // There are three early exits: the object is missing, its bytes are unchanged, or
                // some parameter description lacks force-value items. The third check matters
                // because the Any() call below needs every such list to be non-null.
                if (forcedParametersStates == null ||
                    oldForcedParametersStates != null && forcedParametersStates.SequenceEqual(oldForcedParametersStates) ||
                    _connection.Configuration.ParametersDescription.Any(p => p.ForceValueItemsDescription == null))
                {
                    return;
                }

                // Only the first two bytes are decoded. Bit i marks the i-th parameter that has
                // force-value items, counted in description order.
                var value = BitConverter.ToUInt16(forcedParametersStates, 0);

                var parameters = _connection.Configuration.ParametersDescription
                    .Where(p => p.ForceValueItemsDescription.Any())
                    .ToArray();

                // More forceable parameters than the object has bits means the mapping cannot
                // hold. For example, a two-byte object gives 16 bits, so 17 forceable parameters
                // are rejected.
                if (parameters.Length > CommunicationObject.ForcedParametersStates.Size * 8)
                    throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.ForcedParametersStates);

                // Example: with value 0b101 and forceable parameters A, B and C, bits 0 and 2 are
                // set, so A and C become the forced parameters.
                _buffer.ForcedParameters = Enumerable
                    .Range(0, parameters.Length)
                    .Where(i => value.GetBit(i))
                    .Select(i => parameters[i])
                    .ToList();

                if (!_suppressCallbacksDuringInitialization && oldForcedParametersStates != null) // If not active connection
                    Callbacks.OnCallback(_connection.Identifier, CallbackType.ForcedParametersRefreshed, Guid.Empty);
            }
            catch (Exception e)
            {
                // Corrupted-configuration exceptions raised inside are rethrown unchanged so they
                // are not wrapped twice. Any other error is wrapped in one that names this object.
                if (e is ConnectionException connectionException && connectionException.InternalError == InternalError.ConfigurationCorrupted)
                    throw;
                throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.ForcedParametersStates, e);
            }
        }

        private void RefreshActiveSubstituteSwitches()
        {
            if (!_connection.IsConfigurationLoaded)
                return;

            var oldDataBytes = _buffer.GetObjectIfExists(CommunicationObject.SubstituteSwitches);

            RefreshCommunicationObject(CommunicationObject.SubstituteSwitches);
            try
            {
                var data = _buffer.GetObjectIfExists(CommunicationObject.SubstituteSwitches);
                // Unchanged bytes skip decoding, so the active list stays as it was.
                if (data == null || oldDataBytes != null && data.SequenceEqual(oldDataBytes))
                    return;

                var substituteSwitches = new List<SubstituteSwitch>();

                var value = BitConverter.ToUInt16(data, 0);

                // There are four switches. Bit i+4 marks switch i as active, and its value comes
                // from GetByte(2*i+8, 2). For example, with bit 4 set, switch 0 is active and uses
                // GetByte(8, 2); with bit 7 set, switch 3 uses GetByte(14, 2).
                for (int i = 0; i < 4; i++)
                {
                    if (value.GetBit(i + 4))
                    {
                        var substituteSwitch = new SubstituteSwitch
                            {Index = i, Value = (int) value.GetByte(2*i + 8, 2)};
                        substituteSwitches.Add(substituteSwitch);
                    }
                }

                _buffer.ActiveSubstituteSwitches = substituteSwitches;
            }
            catch (Exception e)
            {
                throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.SubstituteSwitches, e);
            }
        }

        private void RefreshVisibility()
        {
            IConfigurationTerminal configuration;
            // The loaded check and the read of the configuration happen together under the buffer
            // lock. The visibility calculation then runs outside that lock.
            lock (_buffer.Lock)
            {
                if (!_connection.IsConfigurationLoaded)
                {
                    // If no configuration, we reset last groups visibility
                    // so that all controls will be shown.
                    _lastGroupsVisibilityInfo = null;
                    return;
                }

                configuration = _buffer.Configuration;
            }

            GroupsVisibilityInfo groupsVisibilityInfo;
            try
            {
                groupsVisibilityInfo = new GroupsVisibilityInfo(configuration.GroupsDescription);
            }
            catch (VisibilityCantBeCalculatedException)
            {
                // A condition reads an object not read yet: the visibility stays as it is.
                return;
            }

            // A new result is stored only when it differs from the last one. The first computed
            // result stays silent, and later changes notify clients.
            if (!groupsVisibilityInfo.Equals(_lastGroupsVisibilityInfo))
            {
                var oldGroupsVisibilityInfo = _lastGroupsVisibilityInfo;
                _lastGroupsVisibilityInfo = groupsVisibilityInfo;
                if (!_suppressCallbacksDuringInitialization && oldGroupsVisibilityInfo != null)
                    Callbacks.OnCallback(_connection.Identifier, CallbackType.VisibilityChanged, Guid.Empty);
            }
        }

        private void InitializeStatistic()
        {
            if (!_connection.IsConfigurationLoaded)
                return;

            // Configuration must be already loaded
            _buffer.Statistic = new Statistic(_connection.Configuration);
        }

        private void RefreshIsInInitState()
        {
            var oldState = _buffer.IsInInitState;
            // breakerState starts as null because the || below skips its read whenever the engine
            // state is buffered.
            byte[] engineState, breakerState = null;
            bool? value = null;
            // The init state is known only when either object is buffered, and it is true when a
            // first byte that was read is zero. For example, engine state [0] gives true, engine
            // absent with breaker [0] gives true, and both absent gives null.
            if ((engineState = _buffer.GetObjectIfExists(CommunicationObject.EngineState)) != null || 
                (breakerState = _buffer.GetObjectIfExists(CommunicationObject.BreakerState)) != null)
            {
                value = engineState != null && engineState[0] == 0 || breakerState != null && breakerState[0] == 0;
            }
            _buffer.IsInInitState = value;

            // Any change fires the callback, including a change to or from null.
            if (!_suppressCallbacksDuringInitialization && value != oldState)
                Callbacks.OnCallback(_connection.Identifier, CallbackType.IsInInitStateChanged, Guid.Empty);
        }

        /// <param name="sizes">Set of expected sizes of the new value. Null means any size.</param>
        public void RefreshCommunicationObject(CommunicationObject communicationObject, int[] sizes = null, Predicate<byte[]> checkSize = null)
        {
            // An object once found absent is never read again by this method.
            if (_buffer.NotExistingCommunicationObjects.Contains(communicationObject))
                return;

            var oldData = _buffer.GetObject(communicationObject);
            // The old value is removed before reading, so that when the read or a size check
            // throws, no stale value stays buffered.
            _buffer.RemoveObject(communicationObject); // to be sure that the old data won't be used

            var newData = _connection.ReadObjectIfExists(communicationObject);
            if (newData == null)
            {
                // An absent object stays out of the buffer and is recorded as not existing.
                _buffer.NotExistingCommunicationObjects.Add(communicationObject);
                return;
            }

            // Failing either check throws InvalidDataLength and leaves the object removed from the
            // buffer.
            if (((sizes != null && !sizes.Contains(newData.Length)) ||
                (checkSize != null && !checkSize(newData))) // Non-conventional check, it can be used for values with flexible size
            )
            {
                throw new ConnectionException(InternalError.InvalidDataLength, communicationObject);
            }

            _buffer.SetObject(communicationObject, newData);

            // Change notification happens only when there was an old value and it differs, so a
            // first read stays silent.
            if (oldData != null && !oldData.SequenceEqual(newData))
            {
                OnCommunicationObjectsChanged(new[] {communicationObject});
            }
        }

        private void RefreshValuesCategoryI()
        {
            // Each value and parameter category passes its object, a selector over the
            // configuration, false, and the matching buffering setting to
            // RefreshValuesOrParameters.
            RefreshValuesOrParameters(
                CommunicationObject.ValueStatesAndDataCategoryI,
                d => d.ValuesDescription.GetValuesByCategory(ValueCategory.First),
                false,
                _connection.Settings.GetValue(s => s.IsValuesBuffered));
        }

        private void RefreshValuesCategoryII()
        {
            RefreshValuesOrParameters(
                CommunicationObject.ValueStatesAndDataCategoryII,
                d => d.ValuesDescription.GetValuesByCategory(ValueCategory.Second),
                false,
                _connection.Settings.GetValue(s => s.IsValuesBuffered));
        }

        private void RefreshValuesCategoryIII()
        {
            RefreshValuesOrParameters(
                CommunicationObject.ValueStatesAndDataCategoryIII,
                d => d.ValuesDescription.GetValuesByCategory(ValueCategory.Third),
                false,
                _connection.Settings.GetValue(s => s.IsValuesBuffered));
        }

        private void RefreshValuesCategoryOT()
        {
            RefreshValuesOrParameters(
                CommunicationObject.ValueDataCategoryOT,
                d => d.ValuesDescription.GetValuesByCategory(ValueCategory.OneTime),
                false,
                _connection.Settings.GetValue(s => s.IsValuesOTBuffered));
        }

        private void RefreshParametersP()
        {
            RefreshValuesOrParameters(
                CommunicationObject.ParametersP,
                d => d.ParametersDescription.GetParametersByCategory(ParameterCategory.P),
                false,
                _connection.Settings.GetValue(s => s.IsParametersBuffered));
        }

        private void RefreshParametersR()
        {
            RefreshValuesOrParameters(
                CommunicationObject.ParametersR,
                d => d.ParametersDescription.GetParametersByCategory(ParameterCategory.R),
                false,
                _connection.Settings.GetValue(s => s.IsParametersBuffered));
        }

        public void OnCommunicationObjectsChanged(params CommunicationObject[] communicationObjects)
        {
            // Nothing happens without a loaded configuration or while callbacks are suppressed.
            if (!_connection.IsConfigurationLoaded)
                return;

            if (!_suppressCallbacksDuringInitialization)
            {
                // Changed objects are matched against the value and parameter numbers of the
                // configuration. Only objects that belong to one of these sets reach the two value
                // callbacks.
                var valuesCOs = communicationObjects.Intersect(_connection.Configuration.ValuesDescription.Select(p => (CommunicationObject) p.Number)).ToArray();
                var parametersCOs = communicationObjects.Intersect(_connection.Configuration.ParametersDescription.Select(p => (CommunicationObject)p.Number)).ToArray();
                if(valuesCOs.Any() || parametersCOs.Any())
                {
                    var valuesAndParametersCOs = valuesCOs.Union(parametersCOs).ToArray();
                    // Clients first get the changed set and then the set widened by the objects
                    // whose limits depend on it, as found by the limit dependency analyzer.
                    Callbacks.OnValuesOrParametersChanged(
                        _connection.Identifier,
                        valuesAndParametersCOs);
                    var limitDependencyAnalyzer = new ComObjectLimitDependencyAnalyzer();
                    var valueAndParameterAndLimitCos = valuesAndParametersCOs.Union(limitDependencyAnalyzer.GetObjectsWhereLimitsAreApplied(_connection.Configuration, valuesAndParametersCOs)).ToArray();
                    Callbacks.OnValuesOrParametersOrTheirDependenciesChanged(
                        _connection.Identifier,
                        valueAndParameterAndLimitCos);
                }

                // Visibility is re-evaluated only for changed parameters that feed visibility
                // conditions. Value changes do not trigger it here.
                if (_parametersInvolvedInVisibilityEvaluation != null && _parametersInvolvedInVisibilityEvaluation.Intersect(parametersCOs).Any())
                {
                    RefreshVisibility();
                }

                // The status word and LED objects cascade into their own refreshes, which can go
                // on to recompute breakers.
                if (communicationObjects.Contains(CommunicationObject.StatusDW))
                {
                    RefreshStatusDW();
                }

                if (communicationObjects.Intersect(FenteVo.Controller.Entities.LEDs.AllStatesCommunicationObjects).Any())
                {
                    RefreshLeds();
                }


                // Statistics are reported refreshed when any changed object is one of the
                // statistic items' numbers.
                if (_buffer.Statistic != null &&
                    communicationObjects.Intersect(_buffer.Statistic.Items.Select(i => (CommunicationObject) i.Value.Number)).Any())
                {
                    Callbacks.OnCallback(_connection.Identifier, CallbackType.StatisticRefreshed, Guid.Empty);
                }

                // A change of engine or breaker state recomputes the init state.
                if (communicationObjects.Intersect(new[]
                {
                    CommunicationObject.BreakerState,
                    CommunicationObject.EngineState
                }).Any())
                {
                    RefreshIsInInitState();
                }
            }
        }

        public void RegisterRefreshes()
        {
            // Configuration and states are always registered, and the three value categories only
            // when values are buffered. Visibility and clone user management follow, and then all
            // timers start.
            RegisterRefresh(RefreshConfigurationAndStates, _connection.Settings.GetValue(s => s.ConfigurationAndStatesRefreshInterval));
            if (_connection.Settings.GetValue(s => s.IsValuesBuffered))
            {
                RegisterRefresh(RefreshValuesCategoryI, _connection.Settings.GetValue(s => s.ValuesIRefreshInterval));
                RegisterRefresh(RefreshValuesCategoryII, _connection.Settings.GetValue(s => s.ValuesIIRefreshInterval));
                RegisterRefresh(RefreshValuesCategoryIII, _connection.Settings.GetValue(s => s.ValuesIIIRefreshInterval));
            }
            RegisterRefresh(RefreshVisibility, _connection.Settings.GetValue(s => s.VisibilityRefreshInterval));
            RegisterRefresh(RefreshUserManagementForCloning, _connection.Settings.GetValue(s => s.UserManagementRefreshInterval));

            StartRefreshing();
        }

        public void StopRefreshing()
        {
            // The flag is cleared before the timers are disposed, so callbacks already running or
            // queued see it and skip re-arming.
            if (!_isRefreshing)
                return;

            _isRefreshing = false;
            lock (Lock)
            {
                foreach (var refresh in _refreshes)
                    refresh.Timer.Dispose();
            }
        }

        public void StartRefreshing()
        {
            // A second call while refreshing is a no-op, so existing timers are not replaced.
            if (_isRefreshing)
                return;
            _isRefreshing = true;
            lock (Lock)
            {
                // Each action gets a fresh one-shot timer that first fires after its interval. Its
                // RefreshData is passed as the timer state, so Refresh knows which action and
                // timer it serves.
                foreach (var refresh in _refreshes)
                    refresh.Timer = new System.Threading.Timer(Refresh, refresh, refresh.Interval, DoNotRepeat);
            }
        }

        private void RegisterRefresh(Action action, TimeSpan interval)
        {
            // Only queues the action. It has no timer until StartRefreshing runs.
            var refreshData = new RefreshData { Action = action, Interval = interval };
            
            _refreshes.Add(refreshData);
        }

        private void Refresh(object state)
        {
            var refreshData = (RefreshData)state;
            // The thread is named after the action's method, which makes each refresh easy to tell
            // apart in thread lists.
            ThreadUtils.SetCurrentThreadName("Refresh (" + refreshData.Action.Method.Name + ")");

            if (!_isRefreshing)
                return;

            try
            {
                lock (Lock)
                {
                    // Checked again inside the lock because StopRefreshing may have run while this
                    // callback waited for the lock.
                    if(!_isRefreshing)
                        return;
                    refreshData.Action();
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the finally block still re-arms the timer
                // and the next pass tries again.
                _log.Error("Refresh failed – will try again.", e);
            }
            finally
            {
                // Re-arming happens under Lock so it cannot overlap StopRefreshing disposing the
                // timer. The next run starts a full interval after this one finished.
                lock (Lock)
                {
                    if (_isRefreshing)
                        refreshData.Timer.Change(refreshData.Interval, DoNotRepeat);
                }
            }
        }

        /// <summary>
        /// Holds one registered action, its interval and its current timer. StartRefreshing
        /// replaces the timer each time it runs.
        /// </summary>
        private class RefreshData
        {
            public System.Threading.Timer Timer { get; set; }
            public TimeSpan Interval { get; set; }
            public Action Action { get; set; }
        }
    }
}
