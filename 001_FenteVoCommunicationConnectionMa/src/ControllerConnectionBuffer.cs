/*
 * Caches what has been read from one controller: raw byte blocks for objects and states keyed by
 * CommunicationObject, a set of objects known to be absent, and decoded values such as
 * configuration, history and firmware version. Reads and Clear take Lock. SetObjectsAndStates
 * merges a new batch into both dictionaries and reports which existing keys changed. GetObject
 * tells an object known to be absent, which throws, from one not yet read, which returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Communication.ConnectionManager.Breakers;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Communication.ConnectionManager.LEDs;
using FenteVo.Communication.Core;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.Entities;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager
{
    internal class ControllerConnectionBuffer
    {
        /// <summary>
        /// Guards the dictionaries and the reset in Clear; the read methods lock it too, so a read
        /// cannot interleave with a Clear.
        /// </summary>
        internal readonly object Lock = new object();

        public Dictionary<CommunicationObject, byte[]> Objects { get; } = new Dictionary<CommunicationObject, byte[]>();
        /// <summary>
        /// Objects known to be absent; GetObject throws for these instead of returning null.
        /// </summary>
        public HashSet<CommunicationObject> NotExistingCommunicationObjects { get; } = new HashSet<CommunicationObject>();
        public Dictionary<CommunicationObject, byte[]> States { get; } = new Dictionary<CommunicationObject, byte[]>();

        public byte[] ConfigurationData { get; set; }
        public IConfigurationTerminal Configuration { get; set; }
        public History History { get; set; }
        public string IdentificationString { get; set; }
        public Identification IdentificationChip { get; set; }
        public PeripheryList PeripheryList { get; set; }
        public AlarmList AlarmList { get; set; }
        public Controller.DataTypes.SerialNumber SerialNumber { get; set; }
        public ControllerDescription ControllerDescription { get; set; }
        public List<IParameterDescription> ForcedParameters { get; set; }
        public List<SubstituteSwitch> ActiveSubstituteSwitches { get; set; }
        public Statistic Statistic { get; set; }
        public bool? IsInInitState { get; set; }
        public BrandedProduct BrandedProduct { get; set; }
        public FenteVo.Cooperation.ApplicationVersion FirmwareVersion { get; set; }
        public string FirmwareVersionAsString { get; set; }
        public List<ControllerLED> Leds { get; set; }
        public StatusDW StatusDW { get; set; }
        public List<ControllerBreaker> Breakers { get; set; }

        /// <summary>
        /// Drops all cached objects, states and decoded values. When reuseBufferedConfiguration is
        /// true, the configuration bytes and the parsed configuration stay available after the
        /// reset. Identification chip, init state, branded product, LEDs, StatusDW and breakers are
        /// not reset here.
        /// </summary>
        internal void Clear(bool reuseBufferedConfiguration)
        {
            lock (Lock)
            {
                Objects.Clear();
                NotExistingCommunicationObjects.Clear();
                States.Clear();
                
                if (!reuseBufferedConfiguration)
                {
                    ConfigurationData = null;
                    Configuration = null;
                }

                History = null;
                IdentificationString = null;
                PeripheryList = null;
                AlarmList = null;
                SerialNumber = null;
                ControllerDescription = null;
                ForcedParameters = null;
                ActiveSubstituteSwitches = null;
                Statistic = null;
                FirmwareVersion = null;
                FirmwareVersionAsString = null;
            }
        }

        internal byte[] GetObject(CommunicationObject communicationObject)
        {
            lock (Lock)
            {
                // A known-absent object raises MissingDataElement; an object that was never stored
                // falls through and yields null.
                if (NotExistingCommunicationObjects.Contains(communicationObject))
                {
                    throw new ConnectionException(ControllerError.MissingDataElement, communicationObject);
                }

                return GetObjectIfExists(communicationObject);
            }
        }

        internal byte[] GetObjectIfExists(CommunicationObject communicationObject)
        {
            lock (Lock)
            {
                return Objects.TryGetValue(communicationObject, out var value) ? value : null;
            }
        }

        internal byte[] GetStateIfExists(CommunicationObject communicationObject)
        {
            lock (Lock)
            {
                return States.TryGetValue(communicationObject, out var value) ? value : null;
            }
        }

        /// <summary>
        /// Objects are merged first, then states, into one change set. Time is dropped unless
        /// includeTime is set, and the result is sorted by Number, e.g. changes to objects numbered
        /// 7 and 3 come back as [3, 7].
        /// </summary>
        internal CommunicationObject[] SetObjectsAndStates(
            Dictionary<CommunicationObject, byte[]> objects,
            Dictionary<CommunicationObject, byte[]> states,
            bool includeTime)
        {
            var changed = new HashSet<CommunicationObject>();

            SetValues(objects, Objects, changed);
            SetValues(states, States, changed);

            if (!includeTime)
            {
                changed.Remove(CommunicationObject.Time);
            }

            return changed.OrderBy(o => o.Number).ToArray();
        }

        private static void SetValues(Dictionary<CommunicationObject, byte[]> newValues, Dictionary<CommunicationObject, byte[]> values, HashSet<CommunicationObject> changed)
        {
            foreach (var newValue in newValues)
            {
                // canAddNew is always true here, so keys seen for the first time are stored, but
                // because SetValue returns false for them they are not reported as changed.
                if (SetValue(newValue.Key, newValue.Value, values, true))
                {
                    changed.Add(newValue.Key);
                }
            }
        }

        /// <summary>
        /// Compares by content with SequenceEqual: stored {1,2} with new {1,3} is replaced and
        /// returns true, while new {1,2} is left alone and returns false. An unknown key is added
        /// only when canAddNew is set and returns false either way, so true means an existing value
        /// differed.
        /// </summary>
        private static bool SetValue(CommunicationObject communicationObject, byte[] value, Dictionary<CommunicationObject, byte[]> values, bool canAddNew)
        {
            if (values.ContainsKey(communicationObject))
            {
                if (!values[communicationObject].SequenceEqual(value))
                {
                    values[communicationObject] = value;
                    return true;
                }

                return false;
            }

            if (canAddNew)
            {
                values[communicationObject] = value;
            }

            return false;
        }

        public bool SetObject(CommunicationObject communicationObject, byte[] value, bool canAddNew = true)
        {
            return SetValue(communicationObject, value, Objects, canAddNew);
        }

        /// <summary>
        /// Also clears the absent mark, so a later GetObject returns null rather than throwing.
        /// </summary>
        public void RemoveObject(CommunicationObject communicationObject)
        {
            Objects.Remove(communicationObject);
            NotExistingCommunicationObjects.Remove(communicationObject);
        }
    }
}
