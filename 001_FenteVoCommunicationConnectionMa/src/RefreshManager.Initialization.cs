/*
 * Brings the refresh manager from a new connection to a fully buffered controller image.
 * Initialize reads the identification and picks the configuration bytes. The private overload then
 * parses those bytes and refreshes every dependent category while client callbacks stay
 * suppressed. History loading starts only after that suppression is lifted and parsing has
 * succeeded. RefreshValuesOrParameters splits one block object into per-object data and state
 * slices, buffers them under the buffer lock and raises one change notification.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.Communication.ConnectionManager.Visibility;
using FenteVo.Communication.Core;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;

namespace FenteVo.Communication.ConnectionManager
{
    internal partial class RefreshManager
    {
        /// <summary>
        /// Reads what identifies the controller, then its configuration: the buffered one when CRC and length
        /// are unchanged, else the one the persistent storage keeps for them, else the controller's own.
        /// </summary>
        public void Initialize()
        {
            // The same answer goes to Clear and to the branch below, so both agree on whether the
            // buffered configuration is used.
            var reuseBufferedConfiguration = CanReuseBufferedConfiguration();
            _buffer.Clear(reuseBufferedConfiguration);

            RefreshCommunicationState(true);
            // The access check on a refreshed description needs the branded product.
            RefreshBrandedProduct();
            RefreshControllerDescription();
            RefreshFirmwareVersion();
            InitializeSerialNumber();
            RefreshIdentificationString();

            if (reuseBufferedConfiguration)
            {
                // On reuse, the configuration is loaded with the CRC and length remembered from
                // the last load, and nothing is read from the controller for them.
                Initialize(_buffer.ConfigurationData, _lastConfigurationCrc, _lastConfigurationLength);
                return;
            }

            // Length and CRC are read only for a fresh load. They key the persistent storage
            // lookup and are stored by Initialize as the last CRC and length.
            GetConfigurationLengthAndCrc(null, out var length, out var crc);
            // An archive connection never consults persistent storage. A null here, for an archive
            // or from the storage, falls through to reading the configuration table from the
            // controller.
            var configurationData = _connection.IsArchive ? null : PersistentStorageHelper.GetConfiguration(_connection.ControllerDescription.ControllerType, _buffer.SerialNumber, crc, length);
            InitializeConfiguration(configurationData ?? _connection.ReadObject(CommunicationObject.ConfigurationTable), crc, length);
        }

        /// <summary>
        /// Loads the configuration and reads everything that depends on it, without callbacks to the clients.
        /// </summary>
        private void Initialize(byte[] configurationData, uint? crc, uint? length, bool internalInitialization = false)
        {
            // Cancels a running history load first, so it does not run while the buffer is
            // rebuilt. Loading is started again at the end when allowed.
            BackgroundHistoryLoader.CancelLoading();
            // Set before any buffer change and cleared in finally, so the refreshes below do not
            // each call back to clients, and an exception still re-enables callbacks.
            _suppressCallbacksDuringInitialization = true;
            try
            {
                _buffer.ConfigurationData = configurationData;
                // Cleared before parsing, so that if parsing throws, no configuration from earlier
                // data sits beside the new data bytes.
                _buffer.Configuration = null;
                _lastConfigurationCrc = crc;
                _lastConfigurationLength = length;
                // The evaluator starts without a configuration because the table manager needs its
                // evaluation function while loading. The configuration is attached once loading
                // succeeds.
                var visibilityEvaluator = new VisibilityEvaluator { Connection = _connection };
                try
                {
                    var manager = new ConfigurationTableManager(visibilityEvaluator.EvaluationFunction);
                    manager.LoadFromStream(new MemoryStream(configurationData));
                    _buffer.Configuration = manager.Configuration;
                    visibilityEvaluator.Configuration = manager.Configuration;
                }
                catch (Exception e)
                {
                    // Any parse failure becomes ConfigurationCorrupted on the configuration table,
                    // with the cause as inner exception. The finally block still lifts the
                    // suppression.
                    throw new ConnectionException(InternalError.ConfigurationCorrupted, CommunicationObject.ConfigurationTable, e);
                }

                // Only an internal re-initialization refreshes the communication state here,
                // because the public Initialize has already done so before reading the
                // identification.
                if (internalInitialization)
                    RefreshCommunicationState(true);

                InitializeIdentificationChip();
                InitializeStatistic();
                RefreshValuesCategoryI();
                RefreshValuesCategoryII();
                RefreshValuesCategoryIII();
                RefreshValuesCategoryOT();
                RefreshParametersP();
                RefreshParametersR();
                RefreshPeripheryList();
                RefreshAlarmList(true, true);
                RefreshForcedParameters();
                RefreshActiveSubstituteSwitches();
                RefreshControllerState();
                RefreshCommunicationObject(CommunicationObject.EngineState);
                RefreshCommunicationObject(CommunicationObject.BreakerState);
                RefreshIsInInitState();
                RefreshStatusDW();
                // LEDs and breakers are read only when at least one LED state object exists on
                // this controller.
                if (FenteVo.Controller.Entities.LEDs.AllStatesCommunicationObjects.Any(_connection.DoesObjectExist))
                {
                    RefreshLeds();
                    RefreshBreakers();
                }

                _parametersInvolvedInVisibilityEvaluation = visibilityEvaluator.GetParametersInvolvedInVisibilityEvaluation();
                ValuesInvolvedInVisibilityEvaluation = visibilityEvaluator.GetValuesInvolvedInVisibilityEvaluation();
                // Dropped so that RefreshVisibility below has no earlier groups result from the
                // old configuration to start from.
                _lastGroupsVisibilityInfo = null;
                RefreshVisibility();
            }
            finally
            {
                _suppressCallbacksDuringInitialization = false;
            }

            // Runs outside the try, so history loading starts only once callbacks are enabled
            // again and only if nothing above threw.
            if (CanLoadHistory())
            {
                LoadHistoryFromPersistentStorageIfNeeded();
                BackgroundHistoryLoader.StartLoading(_historyFromPersistentStorage);
            }
        }

        /// <summary>
        /// True when a configuration should be loaded and is not.
        /// </summary>
        private bool IsConnectionStateCorrupted()
        {
            // With configuration disabled in the settings, a missing configuration does not count
            // as corrupted.
            return _connection.Settings.GetValue(s => s.IsConfigurationEnabled) && !_connection.IsConfigurationLoaded;
        }

        /// <summary>
        /// Reads one block object (data of the objects in the order of their index in the category, then the
        /// states of the values) and buffers each object and state; clients hear of the changed ones.
        /// </summary>
        private void RefreshValuesOrParameters(
            CommunicationObject communicationObject,
            Func<IConfigurationTerminal, IEnumerable<IComObjectDescription>> getDescriptions,
            bool includeTime,
            bool isBuffered)
        {
            // Nothing is read when the category is not buffered or no configuration is loaded,
            // since the descriptions that slice the data come from the configuration.
            if (!isBuffered || !_connection.IsConfigurationLoaded)
                return;

            var data = _connection.ReadObjectIfExists(communicationObject);
            // A null read leaves the buffer unchanged and raises no notification.
            if (data == null)
                return;

            var descriptions = getDescriptions(_connection.Configuration).ToList();
            // States follow all data. For example, data lengths 2 and 4 give dataLength 6, so a
            // value with StateIndexInCategory 1 and StateLength 1 reads its state from byte 7.
            var dataLength = descriptions.Sum(d => d.DataLength);
            var objects = new Dictionary<CommunicationObject, byte[]>();
            var states = new Dictionary<CommunicationObject, byte[]>();
            try
            {
                foreach (var description in descriptions)
                {
                    var number = (CommunicationObject)description.Number;
                    objects[number] = data.Skip(description.DataIndexInCategory).Take(description.DataLength).ToArray();
                    // A state is taken only when its start lies inside the block, so a block that
                    // holds only data buffers objects without states.
                    if (description is IValueDescription value && value.HasState && dataLength + value.StateIndexInCategory < data.Length)
                        states[number] = data.Skip(dataLength + value.StateIndexInCategory.Value).Take(value.StateLength).ToArray();
                }
            }
            catch (Exception e)
            {
                // Any failure while slicing is reported as ConfigurationCorrupted for this block
                // object.
                throw new ConnectionException(InternalError.ConfigurationCorrupted, communicationObject, e);
            }

            CommunicationObject[] changed;
            // The buffer returns the objects whose content changed. The notification is raised
            // after the lock is released.
            lock (_buffer.Lock)
            {
                changed = _buffer.SetObjectsAndStates(objects, states, includeTime);
            }

            // Clients are notified only when something changed, and once for the whole block.
            if (changed.Any())
                OnCommunicationObjectsChanged(changed);
        }
    }
}
