using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.Core.Programming;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Archives.DataBlocks;
using FenteVo.Controller.Common;
using FenteVo.Controller.Common.Units;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager.Archive
{
    /// <summary>
    /// Representation of a connection with offline binary archive. Data access is same a for any other connection.
    /// </summary>
    public class ConnectionArchive : MemoryArchive, IConnection
    {
        #region Private Fields

        private IConfigurationTerminal _configuration;
        private readonly ReservedCommunicationObjectManager _reservedCommunicationObjects;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="ConnectionArchive"/>.
        /// </summary>
        public ConnectionArchive()
        {
            // The reserved-object manager reads this archive's history in its constructor, so it
            // is created before deserialization in the stream constructor fills History.
            _reservedCommunicationObjects = new ReservedCommunicationObjectManager(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionArchive"/>.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public ConnectionArchive(Stream stream) : this()
        {
            // The serializer needs a seekable stream, so the input is copied into memory and
            // rewound to position 0.
            using (var seekableStream = new MemoryStream())
            {
                stream.CopyTo(seekableStream);

                seekableStream.Position = 0;
                new MemoryArchiveBinarySerializer().Deserialize(seekableStream, this);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Conversion happens only for objects in the Units group whose own unit switch value
        /// differs from the configuration's current one; a null on either side means no conversion.
        /// </summary>
        private bool ShouldConvertMeasurementUnits(IComObjectDescription communicationObject)
        {
            var conversionValue = Configuration.ConversionSwitchSettings?.GetConversionGroupCurrentValue(ConversionGroupType.Units);
            return !(conversionValue == null || communicationObject.ConversionSwitchInternalValue == null
                    || communicationObject.ConversionGroup != ConversionGroupType.Units
                    || communicationObject.ConversionSwitchInternalValue == conversionValue);
        }

        /// <summary>
        /// Takes the low bytes of the little-endian int: 300 with length 2 gives 0x2C 0x01.
        /// </summary>
        private byte[] GetConstLimitData(int data, int dataLength)
        {
            return BitConverter.GetBytes(data).Take(dataLength).ToArray();
        }

        /// <summary>
        /// Resolution order is constant limit, then setpoint, then value, then the data type's
        /// minimum or maximum.
        /// </summary>
        private byte[] GetLimitData(IComObjectLimit limit, IComObjectDescription comObjectDescription)
        {
            if (limit.ConstValue != null)
            {
                return GetConstLimitData(limit.ConstValue.Value, comObjectDescription.DataLength);
            }

            var comObjectSetPoint = SetpointsData.Find((CommunicationObject)limit.ComObject.Number);
            if (comObjectSetPoint != null)
            {
                return comObjectSetPoint.Storage;
            }

            var comObjectValue = ValuesData.Find((CommunicationObject)limit.ComObject.Number);
            if (comObjectValue != null)
            {
                return comObjectValue.Storage;
            }

            if (limit == comObjectDescription.LowLimit)
            {
                return GetConstLimitData(DataTypeDescription.GetMinValue(comObjectDescription.DataTypeIdentifier), comObjectDescription.DataLength);
            }

            if (limit == comObjectDescription.HighLimit)
            {
                return  GetConstLimitData(DataTypeDescription.GetMaxValue(comObjectDescription.DataTypeIdentifier), comObjectDescription.DataLength);
            }

            throw new InvalidOperationException("Can't get data for this limit.\nPassed limit doesn't belong to passed communication object.");
        }

        private byte[] ConvertUnit(IComObjectDescription comObjectDescription, byte[] value, bool write = false)
        {
            var unitsValue = Configuration.ConversionSwitchSettings?.GetConversionGroupCurrentValue(ConversionGroupType.Units);
            var settings = comObjectDescription.GetConversionSettings(unitsValue);
            if (write)
            {
                // Writing uses the inverse conversion, so a value read and written back in the
                // same units returns to its stored form.
                settings.Invert();
            }

            try
            {
                return ConversionManager.Convert(value, settings);
            }
            catch (FenteVo.Controller.Common.Units.OverflowException e)
            {
                // On overflow the object's low or high limit is returned instead of the converted
                // value, clamping it.
                return GetLimitData(e.Direction == OverflowDirection.Under ? comObjectDescription.LowLimit : comObjectDescription.HighLimit, comObjectDescription);
            }
        }

        internal byte[] GetDataWithConvertedUnit(CommunicationObjectData communicationObjectData)
        {
            IComObjectDescription comObjectDescription;
            if (communicationObjectData is SetpointData)
            {
                comObjectDescription = (IComObjectDescription)Configuration.ParametersDescription.FindComObject(communicationObjectData.CommunicationObject.Number);
            }
            else if (communicationObjectData is ValueData)
            {
                comObjectDescription = (IComObjectDescription)Configuration.ValuesDescription.FindComObject(communicationObjectData.CommunicationObject.Number);
            }
            else
            {
                throw new InvalidOperationException("Invalid type of communication object data.");
            }

            // An object with no description is returned as stored, without conversion and without
            // a copy.
            if (comObjectDescription == null)
            {
                return communicationObjectData.Storage;
            }

            return GetDataWithConvertedUnit(comObjectDescription, communicationObjectData.Storage, false);
        }

        internal byte[] GetDataWithConvertedUnit(IComObjectDescription communicationObjectDescription, byte[] data, bool write)
        {
            // The unconverted path also returns a copy, so callers never hold the stored array.
            return !ShouldConvertMeasurementUnits(communicationObjectDescription) ? data.ToArray() : ConvertUnit(communicationObjectDescription, data, write);
        }

        /// <summary>
        /// Only setpoints are writable with conversion; any other data kind throws.
        /// </summary>
        private void SetDataWithConvertedUnit(CommunicationObjectData communicationObjectData, byte[] data)
        {
            if (communicationObjectData is SetpointData)
            {
                var comObjectDescription = (IParameterDescription) Configuration.ParametersDescription.FindComObject(communicationObjectData.CommunicationObject.Number);
                communicationObjectData.Storage = comObjectDescription == null ? data.ToArray() : GetDataWithConvertedUnit(comObjectDescription, data, true);
            }
            else
            {
                throw new InvalidOperationException("Invalid type of communication object data.");
            }
        }
        #endregion

        #region Internal Properties

        /// <summary>
        /// Parsed lazily from ConfigurationTable and cached until the table is replaced.
        /// </summary>
        internal IConfigurationTerminal Configuration
        {
            get
            {
                if (_configuration == null)
                {
                    var manager = new ConfigurationTableManager();
                    manager.LoadFromStream(new MemoryStream(ConfigurationTable));
                    _configuration = manager.Configuration;
                }
                return _configuration;
            }
        }

        #endregion

        /// <summary>
        /// Open communication with the binary archive.
        /// </summary>
        /// <param name="context">Context of the ongoing action as descendant of the <see cref="IContext"/>.</param>
        public void Open(IContext context)
        {
            // nothing to do, archive is already opened
        }

        /// <summary>
        /// Closes communication with the binary archive.
        /// </summary>
        public void Close()
        {
            // nothing to do, archive doesn't need to be closed
        }

        /// <summary>
        /// Checks that no controller address is given, as an offline archive has none.
        /// Raises exception if an address is given.
        /// </summary>
        /// <param name="controllerAddress">Address of the controller on the bus.</param>
        private void CheckAddress(byte? controllerAddress)
        {
            if (controllerAddress != null)
            {
                throw new ArgumentException("Controller address isn't expected for offline archive", nameof(controllerAddress));
            }
        }

        /// <summary>
        /// Read value of the selected object, returned as byte array.
        /// </summary>
        /// <param name="communicationObject">Communication object to read value from.</param>
        /// <param name="controllerAddress">Address of the selected controller on the bus</param>
        /// <param name="context">Context of the ongoing action as descendant of the <see cref="IContext"/>.</param>
        public byte[] ReadObject(CommunicationObject communicationObject, byte? controllerAddress, IContext context)
        {
            CheckAddress(controllerAddress);

            // Lookup order is setpoints, values, uncommon objects, then reserved objects; the
            // first match wins, and only setpoints and values are unit-converted.
            var setpointData = SetpointsData.Find(communicationObject);
            if (setpointData != null)
            {
                return GetDataWithConvertedUnit(setpointData);
            }

            var valueData = ValuesData.Find(communicationObject);
            if (valueData != null)
            {
                return GetDataWithConvertedUnit(valueData);
            }

            var uncommonObjectData = UncommonObjectsData.Find(data => data.CommunicationObject.Equals(communicationObject));
            if (uncommonObjectData != null)
            {
                return uncommonObjectData.Storage.ToArray();
            }

            var reservedObjectData = _reservedCommunicationObjects.Find(communicationObject);
            if (reservedObjectData != null)
            {
                return reservedObjectData.Storage.ToArray();
            }

            throw new ConnectionException(
                ControllerError.InvalidMessageObject,
                communicationObject
                );
        }

        /// <summary>
        /// Gets controller programming manager.
        /// </summary>
        /// <param name="controllerAddress">Address of the selected controller on the bus</param>
        /// <param name="controllerDescription">Programming descritpion of the selected controller</param>
        /// <param name="context">Context of the ongoing action</param>
        public IProgrammingManager GetProgrammingManager(byte? controllerAddress, IControllerDescription controllerDescription, IContext context)
        {
            CheckAddress(controllerAddress);

            return new ArchiveProgrammingManager(this);
        }

        /// <summary>
        /// Writes value into defined controller communication object.
        /// </summary>
        /// <param name="communicationObject">Communication object to write value to.</param>
        /// <param name="controllerAddress">Address of the selected controller on the bus</param>
        /// <param name="source">Value to be written into communication object.</param>
        /// <param name="context">Context of the ongoing action</param>
        /// <param name="password">Password to be written together with command. Default value is null.</param>
        public void WriteObject(CommunicationObject communicationObject, byte? controllerAddress, byte[] source, IContext context, ushort? password = null)
        {
            CheckAddress(controllerAddress);

            // Only setpoints and reserved objects can be written; values and uncommon objects
            // throw.
            var setpointData = SetpointsData.Find(communicationObject);
            if (setpointData != null)
            {
                SetDataWithConvertedUnit(setpointData, source);
                return;
            }

            var dataToWrite = _reservedCommunicationObjects.Find(communicationObject);
            if (dataToWrite != null)
            {
                // The stored copy is updated before Process, so the reserved manager sees the new
                // bytes.
                dataToWrite.Storage = source.ToArray();

                _reservedCommunicationObjects.Process(dataToWrite);
                return;
            }

            throw new ConnectionException(
                ControllerError.InvalidMessageObject,
                communicationObject
                );
        }

        /// <summary>
        /// Toggles autodetection mode of the object.
        /// </summary>
        /// <param name="enable">True to attempt to eneble autodetection, False to attempt to diseable.</param>
        public void ToggleAutoDetection(bool enable)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Toggles programming mode.
        /// </summary>
        /// <param name="enable">True to enable programming mode, False to disable it.</param>
        public void ToggleProgrammingMode(bool enable)
        {
            // programming mode support for archive is not implemented
        }

        /// <summary>
        /// Executes the command number with given parameter and arguments. Receiver controller is given by the address.
        /// </summary>
        /// <param name="controllerAddress">Address of the selected controller on the bus</param>
        /// <param name="commandNumber">Number of the command to be activated</param>
        /// <param name="argument">Command argument</param>
        /// <param name="context">Context of the ongoing action</param>
        /// <param name="password">Password required for exact command. Default value is null.</param>
        public void ExecuteCommand(byte? controllerAddress, CommandNumber commandNumber, uint argument, IContext context, ushort? password = null)
        {
            // Clear History is the only command supported; any other command or argument fails
            // with NotAvailable.
            if (commandNumber == KnownCommands.ClearHistory.Number && argument == KnownCommands.ClearHistory.Argument)
            {
                ClearHistory();
            }
            else
            {
                throw new ConnectionException
                {
                    CommandResultCode = CommandResultCode.NotAvailable,
                    CommandNumber = commandNumber
                };
            }
        }

        private void ClearHistory()
        {
            History = new BinaryHistory();
            // Uses the cached field, which is null if Configuration has not been read yet.
            _reservedCommunicationObjects.ClearHistory(_configuration);
        }

        /// <summary>
        /// Gets the value indicating whether the connection is a binary archive.
        /// </summary>
        public bool IsArchive => true;

        /// <summary>
        /// Gets client to server technical limit for message data payload size in bytes. Returns limit not including data related to transport layer control. Throws exception for offline archive.
        /// </summary>
        public int MaxClientToServerDataLength => throw new NotSupportedException("MaxClientToServerDataLength isn't applicable for this connection type.");

        /// <summary>
        /// Value indicating whether closing of the connection is required after programming of the controller or number of controllers (when more programmed together, e.g. in Author). If false, writing object ToggleProgramming is requred, after controller reset, etc.
        /// This info is important for customization of the programming application.
        /// </summary>
        public bool CloseConnectionAfterProgramming => false;

        /// <summary>
        /// Raised when an operation is failed due to invalid password.
        /// </summary>
        public event EventHandler<AccessCodesRequiredEventArgs> AccessCodesRequired;

        /// <summary>
        /// Raised when an operation is failed and controller return value, which means that request of the controller was not processed and should be send again.
        /// </summary>
        public event EventHandler ReenterPasswordRequired;

        /// <summary>
        /// Gets or sets configuration table of the controller represented by binary archive.
        /// </summary>
        public override byte[] ConfigurationTable
        {
            get
            {
                return base.ConfigurationTable;
            }
            set
            {
                // The old parsed configuration is kept to compare history layouts after the table
                // changes.
                var oldConfiguration = _configuration;

                _configuration = null;
                base.ConfigurationTable = value;

                // History is cleared only when a previous configuration was parsed and its history
                // description differs from the new one.
                if (oldConfiguration != null && !Configuration.HistoryDescription.Equals(oldConfiguration.HistoryDescription))
                {
                    ClearHistory();
                }
            }
        }
    }
}
