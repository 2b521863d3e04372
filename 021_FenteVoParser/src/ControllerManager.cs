using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Communication.DataContracts;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using FenteVo.Controller.DataTypes;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using FenteVo.Parser.Properties;
using Decimal = FenteVo.Controller.DataTypes.Decimal;

namespace FenteVo.Parser
{
    /// <summary>
    /// Xml type for generation XSD, xml document or table head.
    /// </summary>
    public enum ParserXmlType
    {
        Groups,
        CommonNames,
        FixedNames,
        Setpoints,
        Values,
        Languages
    }

    /// <summary>
    /// Communication object meaning.
    /// </summary>
    public enum CommunicationObjectMeaning
    {
        /// <summary>
        /// Communication objects which contain crc of configuration table.
        /// </summary>
        ConfigurationTableCrc,

        /// <summary>
        /// Communication objects which contain length of configuration table.
        /// </summary>
        ConfigurationTableLength,
    }

    /// <summary>
    /// Items which should be updated in cooperating applications if communication state are changed.
    /// </summary>
    [Flags]
    public enum UpdateItem
    {
        /// <summary>
        /// Each member is a separate bit so CheckUpdate can combine several of them in one value.
        /// </summary>
        AlarmList = 1 << 0,
        DiagnosticCodes = 1 << 1,
        History = 1 << 2,
        ParametersP = 1 << 3,
        ParametersR = 1 << 4
    }

    /// <summary>
    /// Represents actively used configuration table and configuration files for the controller.  
    /// </summary>
    public class ControllerManager
    {
        private readonly IConfigurationTerminal _configuration;

        /// <summary>
        /// Creates a new instance of the <see cref="ControllerManager"/> class according to data from the configuration table.
        /// </summary>
        /// <param name="configurationTable">Data representation of configuration table from the controller.</param>
        /// <param name="controllerType">Expected controller type for configuration table.</param>
        public ControllerManager(byte[] configurationTable, ControllerType? controllerType = null)
        {
            ConfigurationTableManager manager = new ConfigurationTableManager();

            using (MemoryStream inputStream = new MemoryStream(configurationTable))
            {
                byte[] crcBytes = new byte[4];
                // The CRC bytes are taken before the loader consumes the stream. If the table is
                // shorter than four bytes, the missing bytes stay zero.
                inputStream.Read(crcBytes, 0, crcBytes.Length);
                // Rewinds so the loader parses the table from its first byte, including the CRC
                // bytes just copied.
                inputStream.Position = 0;

                manager.ExpectedControllerType = controllerType;
                manager.LoadFromStream(inputStream);
                // The CRC width depends on the controller type and format read from the table, so
                // it can only be decided after loading.
                Is32BitCrcSupported = ConfigurationTableLoader.IsSupportedCrc32Bit(manager.Configuration.ConfigurationVersion.ControllerType, manager.Configuration.ConfigurationVersion.ConfigFormatTerminal);
                // Both widths use the leading bytes in machine byte order. On a little-endian
                // machine, bytes 34 12 AB CD give 0xCDAB1234 as 32-bit or 0x1234 as 16-bit.
                ConfigurationTableCrc = Is32BitCrcSupported ? BitConverter.ToUInt32(crcBytes, 0) : BitConverter.ToUInt16(crcBytes, 0);
            }

            // This is the length of the whole input array, CRC bytes included.
            ConfigurationTableLength = (uint)configurationTable.Length;

            _configuration = manager.Configuration;

            // The type is checked again after loading, so a mismatch always ends construction with
            // an exception even if the loader accepted the table.
            if (controllerType.HasValue && _configuration.ConfigurationVersion.ControllerType != controllerType.Value)
            {
                throw new InvalidOperationException("Invalid controller type for this configuration");
            }
        }

        /// <summary>
        /// Informations configuration table compilation.
        /// </summary>
        public FenteVo.Controller.Configuration.ApplicationInfo ApplicationInfo
        {
            get { return _configuration.ApplicationInfo; }
        }

        /// <summary>
        /// CRC of configuration table.
        /// </summary>
        public uint ConfigurationTableCrc { get; }

        /// <summary>
        /// Length of configuration table.
        /// </summary>
        public uint ConfigurationTableLength { get; }

        private bool Is32BitCrcSupported { get; }

        /// <summary>
        /// Parameters description.
        /// </summary>
        public IParameterDescriptionCollection ParametersDescription
        {
            get { return _configuration.ParametersDescription; }
        }

        /// <summary>
        /// Values description.
        /// </summary>
        public IValueDescriptionCollection ValuesDescription
        {
            get { return _configuration.ValuesDescription; }
        }

        /// <summary>
        /// Controller type.
        /// </summary>
        public ControllerType ControllerType
        {
            get { return _configuration.ConfigurationVersion.ControllerType; }
        }

        /// <summary>
        /// Groups description.
        /// </summary>
        public IGroupDescriptionCollection GroupsDescription
        {
            get { return _configuration.GroupsDescription; }
        }

        /// <summary>
        /// Languages.
        /// </summary>
        public ILanguageDescriptionCollection LanguagesDescription
        {
            get { return _configuration.LanguagesDescription; }
        }

        /// <summary>
        /// Gets communication objects with specific meaning in communication state.
        /// </summary>
        /// <param name="communicationObject">Meaning of communication objects which will be returned.</param>
        /// <returns>Specific communication objects for selected configuration.</returns>
        /// <exception cref="ArgumentOutOfRangeException">Invalid communication object meaning.</exception>
        public CommunicationObject[] GetCommunicationObject(CommunicationObjectMeaning communicationObject)
        {
            switch (communicationObject)
            {
                case CommunicationObjectMeaning.ConfigurationTableCrc:
                    // The communication object returned here follows the same CRC width used for
                    // ConfigurationTableCrc, so the two stay consistent.
                    return Is32BitCrcSupported ? new[] { CommunicationObject.ConfigurationTableCrc32 } : new[] { CommunicationObject.ConfigurationTableCrc16 };

                case CommunicationObjectMeaning.ConfigurationTableLength:
                    return new[] { CommunicationObject.ConfigurationTableLength };
                
                default:
                    throw new ArgumentOutOfRangeException("communicationObject", communicationObject, null);
            }
        }

        private static string ExportXsd(Type type)
        {
            XsdDataContractExporter exporter = new XsdDataContractExporter();

            if (exporter.CanExport(type))
            {
                exporter.Export(type);

                System.Xml.Schema.XmlSchemaSet schemas = exporter.Schemas;

                // This selects the schema for the root element's namespace. A null namespace is
                // passed on unchanged when no root element name is available.
                string currTargetNameSpace = exporter.GetRootElementName(type)?.Namespace;
                foreach (System.Xml.Schema.XmlSchema schema in schemas.Schemas(currTargetNameSpace))
                {
                    using (StringWriter output = new StringWriter())
                    {
                        using (XmlTextWriter textWriter = new XmlTextWriter(output) { Formatting = Formatting.Indented })
                        {
                            schema.Write(textWriter);
                            // Only the first schema in that namespace is returned. Any further
                            // schemas in the set are ignored.
                            return output.GetStringBuilder().ToString();
                        }
                    }
                }
            }

            // Null is returned when the type cannot be exported or no schema exists in the root
            // namespace.
            return null;
        }

        /// <summary>
        /// Gets format parsed items XSD file.
        /// </summary>
        /// <param name="type">Type of parsed items.</param>
        /// <returns>XSD string for selected type.</returns>
        public static string GetXsd(ParserXmlType type)
        {
            switch (type)
            {
                case ParserXmlType.Groups:
                    return ExportXsd(typeof(ControllerGroupCollection));
                case ParserXmlType.CommonNames:
                // Common and fixed names share one schema because both convert to
                // ControllerNameCollection.
                case ParserXmlType.FixedNames:
                    return ExportXsd(typeof(ControllerNameCollection));
                case ParserXmlType.Setpoints:
                // Setpoints and values share one schema because both convert to a list of
                // ControllerComObject. GetXml must keep producing that exact list type for the
                // schema to match.
                case ParserXmlType.Values:
                    return ExportXsd(typeof(List<ControllerComObject>));
                case ParserXmlType.Languages:
                    return ExportXsd(typeof(ControllerLanguageCollection));
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// Gets parsed items xml.
        /// </summary>
        /// <param name="type">Type of parsed items.</param>
        /// <returns>Xml string for selected type.</returns>
        public string GetXml(ParserXmlType type)
        {
            ConversionManager conversionManager = new ConversionManager(_configuration);

            object xmlObject;
            switch (type)
            {
                case ParserXmlType.Groups:
                    xmlObject = conversionManager.GetGroupsDescription();
                    break;

                case ParserXmlType.CommonNames:
                    xmlObject = conversionManager.ConvertNames(_configuration.CommonNamesDescription);
                    break;

                case ParserXmlType.FixedNames:
                    xmlObject = conversionManager.ConvertNames(_configuration.FixedNamesDescription);
                    break;

                case ParserXmlType.Setpoints:
                    xmlObject = _configuration.ParametersDescription.Select(parameterDescription => conversionManager.ConvertComObjectDescription(parameterDescription)).ToList();
                    break;

                case ParserXmlType.Values:
                    xmlObject = _configuration.ValuesDescription.Select(valueDescription => conversionManager.ConvertComObjectDescription(valueDescription)).ToList();
                    break;

                case ParserXmlType.Languages:
                    xmlObject = ConversionManager.ConvertLanguages(_configuration.LanguagesDescription);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            // The serializer is built for the runtime type of the converted object, which must
            // match the type used for the same ParserXmlType in GetXsd.
            DataContractSerializer serializer = new DataContractSerializer(xmlObject.GetType());
            using (StringWriter output = new StringWriter())
            {
                using (XmlTextWriter textWriter = new XmlTextWriter(output) { Formatting = Formatting.Indented })
                {
                    serializer.WriteObject(textWriter, xmlObject);
                    return output.GetStringBuilder().ToString();
                }
            }
        }

        /// <summary>
        /// Parses single communication object.
        /// </summary>
        /// <param name="number">Number of communication object which should be parsed.</param>
        /// <param name="data">Communication object data.</param>
        /// <param name="state">Communication object state. Value with valid state has to be specified otherwise null.</param>
        /// <returns>Communication object current data.</returns>
        public DataType ParseCommunicationObjectData(ushort number, byte[] data, byte[] state)
        {
            // The whole data array is used, so data must not be null. A null state is passed on as
            // zero state bytes.
            return ParseCommunicationObjectData(number, data, 0, data.Length, state, 0, state != null ? state.Length : 0);
        }

        /// <summary>
        /// Parses single communication object.
        /// </summary>
        /// <param name="number">Number of communication object which should be parsed.</param>
        /// <param name="data">Communication object data.</param>
        /// <param name="dataIndex">Index of first data byte used for parsing.</param>
        /// <param name="dataCount">Count of data bytes.</param>
        /// <param name="state">Communication object state. Value with valid state has to be specified otherwise null.</param>
        /// <param name="stateIndex">Index of first state byte used for parsing.</param>
        /// <param name="stateCount">count of state bytes.</param>
        /// <returns>Communication object current data.</returns>
        public DataType ParseCommunicationObjectData(ushort number, byte[] data, int dataIndex, int dataCount, byte[] state, int stateIndex, int stateCount)
        {
            // Parameters are searched before values. A number present in both collections is
            // always parsed as a parameter, and its state bytes are ignored.
            IParameterDescription parameterDescription = ParametersDescription.FirstOrDefault(description => description.Number == number);
            if (parameterDescription != null)
            {
                DataType parameterData = DataType.CreateInstance(parameterDescription.DataTypeIdentifier, (byte)parameterDescription.DecimalPlaces, parameterDescription.DataLength);
                // Only dataCount bytes starting at dataIndex are visible to the reader.
                parameterData.ReadParameter(new MemoryStream(data, dataIndex, dataCount));

                return parameterData;
            }

            IValueDescription valueDescription = ValuesDescription.FirstOrDefault(description => description.Number == number);
            if (valueDescription != null)
            {
                DataType valueData = DataType.CreateInstance(valueDescription.DataTypeIdentifier, (byte)valueDescription.DecimalPlaces, valueDescription.DataLength);
                // A null state array stays null, and a value is read without state in that case.
                valueData.ReadValue(new MemoryStream(data, dataIndex, dataCount), state?.SkipAndTake(stateIndex, stateCount).ToArray());

                return valueData;
            }

            // Numbers unknown to this configuration table fail here rather than returning null.
            throw new ArgumentException("Unknown communication object number it isn't parameter neither value.");
        }

        /// <summary>
        /// Parses communication object with the data and readed of necessary for readable data representation.
        /// </summary>
        /// <param name="description">Communication object description.</param>
        /// <param name="data">Communication object data.</param>
        /// <param name="state">Communication object state. Value with valid state has to be specified otherwise null.</param>
        /// <returns>Communication object data with access to selected configuration table.</returns>
        public CommunicationObjectWithData ParseCommunicationObjectData(IComObjectDescription description, byte[] data, byte[] state)
        {
            return ParseCommunicationObjectData(description, data, 0, data.Length, state, 0, state != null ? state.Length : 0);
        }

        /// <summary>
        /// Parses communication object with the data and readed of necessary for readable data representation.
        /// </summary>
        /// <param name="description">Communication object description.</param>
        /// <param name="data">Communication object data.</param>
        /// <param name="dataIndex">Index of first data byte used for parsing.</param>
        /// <param name="dataCount">Count of data bytes.</param>
        /// <param name="state">Communication object state. Value with valid state has to be specified otherwise null.</param>
        /// <param name="stateIndex">Index of first state byte used for parsing.</param>
        /// <param name="stateCount">count of state bytes.</param>
        /// <returns>Communication object data with access to selected configuration table.</returns>
        public CommunicationObjectWithData ParseCommunicationObjectData(IComObjectDescription description, byte[] data, int dataIndex, int dataCount, byte[] state, int stateIndex, int stateCount)
        {
            // Data is resolved by number first. The description's own type then only decides
            // whether a Parameter or a Value wrapper is created. The number is cast to ushort, so
            // numbers above 65535 wrap around.
            DataType actualData = ParseCommunicationObjectData((ushort) description.Number, data, dataIndex, dataCount, state, stateIndex, stateCount);
            
            IParameterDescription parameterDescription = description as IParameterDescription;
            if (parameterDescription != null)
            {
                return new Parameter(_configuration, parameterDescription, actualData);
            }

            IValueDescription valueDescription = description as IValueDescription;
            if (valueDescription != null)
            {
                return new Value(_configuration, valueDescription, actualData);
            }

            // Reached only after data parsing succeeded, when the description implements neither
            // interface.
            throw new ArgumentException("Passed description isn't parameter either value");
        }

        /// <summary>
        /// Parses array of values with data.
        /// </summary>
        /// <param name="number">This must be one number from ValuesData, Groups, DisplayedValues, DisplayedAlarms, DisplayedControlValues</param>
        /// <param name="data">Represents data of communication object. Size of array must equals value of specific value communication object.</param>
        /// <param name="dataIndex">Index of data where should be parsing begin.</param>
        /// <returns>Array of parsed values.</returns>
        /// <exception cref="ArgumentException"><paramref name="number"/> isn't specific communication object.</exception>
        public Value[] ParseValuesData(ushort number, byte[] data, int dataIndex = 0)
        {
            IValueDescriptionCollection collection;
            switch (number)
            {
                case (ushort)ConfigurationTable.Groups:
                    collection = ValuesDescription.GetValuesByCategory(ValueCategory.OneTime);
                    // Category data uses in-category indexes, and the state bytes are read from
                    // the same buffer.
                    return ValuesWithData(collection, data, dataIndex, inCategory: true, parseStates: true).ToArray();

                case (ushort)ConfigurationTable.DisplayedValues:
                    collection = ValuesDescription.GetValuesByCategory(ValueCategory.First);
                    return ValuesWithData(collection, data, dataIndex, inCategory: true, parseStates: true).ToArray();

                case (ushort)ConfigurationTable.DisplayedAlarms:
                    collection = ValuesDescription.GetValuesByCategory(ValueCategory.Second);
                    return ValuesWithData(collection, data, dataIndex, inCategory: true, parseStates: true).ToArray();

                case (ushort)ConfigurationTable.DisplayedControlValues:
                    collection = ValuesDescription.GetValuesByCategory(ValueCategory.Third);
                    return ValuesWithData(collection, data, dataIndex, inCategory: true, parseStates: true).ToArray();

                case (ushort)ConfigurationTable.ValuesData:
                    // ValuesData carries the three displayed categories together in one buffer,
                    // so offsets are the indexes over all of them.
                    collection = ValuesDescription.GetValuesByCategories(ValueCategory.First, ValueCategory.Second, ValueCategory.Third);
                    return ValuesWithData(collection, data, dataIndex, inCategory: false, parseStates: true).ToArray();

                default:
                    throw new ArgumentException("Invalid communication objects for this operation.");
            }
        }

        /// <summary>
        /// Parses alarm list data.
        /// </summary>
        /// <param name="alarmListData">Alarm list data.</param>
        /// <param name="diagnosticCodesData">Diagnostic codes data. </param>
        /// <returns>Alarm list object.</returns>
        public AlarmList ParseAlarmList(byte[] alarmListData, byte[] diagnosticCodesData)
        {
            // A null input is passed on with a count of zero rather than being rejected here.
            return ParseAlarmList(alarmListData, 0, alarmListData != null ? alarmListData.Length : 0, diagnosticCodesData, 0, diagnosticCodesData != null ? diagnosticCodesData.Length : 0);
        }

        /// <summary>
        /// Parses alarm list data.
        /// </summary>
        /// <param name="alarmListData">Alarm list data.</param>
        /// <param name="alarmListIndex">Index of first alarm list data byte used for parsing.</param>
        /// <param name="alarmListCount">Count of alarm list data bytes.</param>
        /// <param name="diagnosticCodesData">Diagnostic codes data.</param>
        /// <param name="diagnosticCodeIndex">Index of first diagnostic codes data byte used for parsing.</param>
        /// <param name="diagnosticCodesCount">Count of diagnostic codes data bytes.</param>
        /// <returns>Alarm list object.</returns>
        public AlarmList ParseAlarmList(byte[] alarmListData, int alarmListIndex, int alarmListCount, byte[] diagnosticCodesData, int diagnosticCodeIndex, int diagnosticCodesCount)
        {
            AlarmList list = new AlarmList(_configuration);
            list.Load(alarmListData.SkipAndTake(alarmListIndex, alarmListCount).ToArray());
            // Without diagnostic codes, null is passed to LoadDiagnosticCodes.
            list.LoadDiagnosticCodes(diagnosticCodesData?.SkipAndTake(diagnosticCodeIndex, diagnosticCodesCount).ToArray());

            return list;
        }

        /// <summary>
        /// Parses history data into history object.
        /// </summary>
        /// <param name="historyData">History data.</param>
        /// <param name="index">Index of first history data byte used for parsing.</param>
        /// <param name="count">Count of history data bytes.</param>
        /// <returns>History object.</returns>
        public History ParseHistory(byte[] historyData, int index = 0, int count = 0)
        {
            History history = new History(_configuration);
            // A count of zero means the whole array, so an explicit empty range cannot be
            // requested. historyData must not be null.
            if (count == 0)
            {
                count = historyData.Length;
            }

            history.Load(historyData.SkipAndTake(index, count).ToArray());

            return history;
        }

        /// <summary>
        /// Gets parameters which contains specific data.
        /// </summary>
        /// <param name="number">This must be one number from ParametersT, ParametersP, ParametersR.</param>
        /// <param name="data">Represents data of communication object. Size of array must equals value of specific parameter communication object.</param>
        /// <param name="dataIndex">Index of data where should be parsing begin.</param>
        /// <returns>Array of parsed parameters.</returns>
        /// <exception cref="ArgumentException"><paramref name="number"/> isn't specific communication object.</exception>
        public Parameter[] ParseParametersData(ushort number, byte[] data, int dataIndex = 0)
        {
            IParameterDescriptionCollection collection;
            switch (number)
            {
                case (ushort)ConfigurationTable.ParametersR:
                    collection = ParametersDescription.GetParametersByCategory(ParameterCategory.R);
                    // R and P data contain only their own category, so offsets are in-category
                    // indexes. T data holds all parameters and uses absolute indexes.
                    return ParametersWithData(collection, data, dataIndex, true).ToArray();

                case (ushort)ConfigurationTable.ParametersP:
                    collection = ParametersDescription.GetParametersByCategory(ParameterCategory.P);
                    return ParametersWithData(collection, data, dataIndex, true).ToArray();

                case (ushort)ConfigurationTable.ParametersT:
                    collection = ParametersDescription;
                    return ParametersWithData(collection, data, dataIndex, false).ToArray();

                default:
                    throw new ArgumentException("Invalid communication objects for this operation.");
            }
        }

        /// <summary>
        /// Parses data of periphery modules which are connected with controller.
        /// </summary>
        /// <param name="connectedPeripheryData">Data of periphery modules.</param>
        /// <returns>Periphery modules connected to the controller.</returns>
        public PeripheryList ParsePeripheryModules(byte[] connectedPeripheryData)
        {
            // The module name table is parsed from the embedded XML on every call. Keys must parse
            // as byte, and a duplicate key makes ToDictionary throw.
            var names = XDocument.Parse(Resources.ModuleNames)
                                 .Root.Elements("Item").ToDictionary(item => byte.Parse(item.Element("Key").Value), item => item.Element("Value").Value);

            return PeripheryList.Load(connectedPeripheryData, names);
        }

        private List<Parameter> ParametersWithData(IParameterDescriptionCollection descriptionCollection, byte[] allData, int allDataIndex, bool inCategory)
        {
            List<Parameter> parameters = new List<Parameter>();

            foreach (IParameterDescription description in descriptionCollection)
            {
                // Descriptions without an index for the chosen kind are skipped, so the result can
                // be shorter than the collection.
                int? index = inCategory ? description.GetDataIndex(CommunicationObjectDataIndexType.DataIndexInCategory) : description.GetDataIndex(CommunicationObjectDataIndexType.DataIndex);
                if (index.HasValue)
                {
                    DataType parameterData = DataType.CreateInstance(description.DataTypeIdentifier, (byte)description.DecimalPlaces, description.DataLength);
                    // The offset is the description's index plus the caller's start index. For
                    // example, index 6 with allDataIndex 4 reads DataLength bytes from byte 10.
                    parameterData.ReadParameter(new MemoryStream(allData, index.Value + allDataIndex, description.DataLength));

                    parameters.Add(new Parameter(_configuration, description, parameterData));
                }
            }

            return parameters;
        }

        /// <summary>
        /// The state block follows the data block of the whole collection in allData.
        /// </summary>
        private List<Value> ValuesWithData(IValueDescriptionCollection descriptionCollection, byte[] allData, int allDataIndex, bool inCategory, bool parseStates)
        {
            List<Value> values = new List<Value>();

            foreach (IValueDescription description in descriptionCollection)
            {
                int? index = inCategory ? description.GetDataIndex(CommunicationObjectDataIndexType.DataIndexInCategory) : description.GetDataIndex(CommunicationObjectDataIndexType.DataIndex);
                if (index.HasValue)
                {
                    DataType valueData = DataType.CreateInstance(description.DataTypeIdentifier, (byte)description.DecimalPlaces, description.DataLength);
                    byte[] state       = null;

                    int? stateIndex = inCategory ? description.GetDataIndex(CommunicationObjectDataIndexType.StateIndexInCategory) : description.GetDataIndex(CommunicationObjectDataIndexType.StateIndex);
                    // State is read only when requested and the description has a state index.
                    // Otherwise the value is read with a null state.
                    if (parseStates && stateIndex.HasValue)
                    {
                        state = new byte[description.StateLength];
                        // State offset = allDataIndex + collection DataLength + stateIndex. For
                        // example, start 4, data block 40 and state index 3 copy StateLength bytes
                        // from byte 47.
                        Buffer.BlockCopy(allData, allDataIndex + descriptionCollection.DataLength + stateIndex.Value, state, 0, state.Length);
                    }

                    // Data must be read after the state copy because the state is passed into the
                    // same ReadValue call.
                    valueData.ReadValue(new MemoryStream(allData, index.Value + allDataIndex, description.DataLength), state);

                    values.Add(new Value(_configuration, description, valueData));
                }
            }

            return values;
        }

        /// <summary>
        /// Determines controller type from communication state data.
        /// </summary>
        /// <param name="communicationState">Communication state data.</param>
        /// <param name="controllerType">Controller type object communication objects (expression "ControllerType" in Object information)</param>
        /// <param name="controllerFwIdentification">Controller firmware identification communication objects (expression "ControllerFwIdentification" in Object information)</param>
        /// <returns>Controller type for device identified by communication state or null if controller type can't be determine from passed data.</returns>
        /// <exception cref="InvalidOperationException">Controller definition is invalid.</exception>
        public static ControllerType? GetControllerType(byte[] communicationState, byte[] controllerType, byte[] controllerFwIdentification)
        {
            if (controllerFwIdentification != null)
            {
                // The firmware identification takes precedence over all other inputs. It must be
                // exactly one byte, otherwise Single throws, and the byte is cast directly to
                // ControllerType.
                return (ControllerType)controllerFwIdentification.Single();
            }

            // Only the first four bytes of the communication state are used, so the array needs at
            // least four bytes.
            CommunicationState state = CommunicationState.Load(BitConverter.ToUInt32(communicationState, 0));
            ControllerDescription[] foundControllers = DatabaseFacade.GetControllerDescriptions().Where(c => c.CommunicationStateIdentification == state.ControllerId).ToArray();

            // Filtering by controller type happens only when at least one matching description
            // defines a type value. Otherwise every match by state identification is kept.
            if (foundControllers.Any(d => d.ControllerTypeValue.HasValue))
            {
                Func<ControllerDescription, bool> controllerTypeSelector;
                if (controllerType == null)
                {
                    // Without a controller type object, only descriptions flagged with
                    // ControllerTypeError are kept. A description whose flag is null throws here.
                    controllerTypeSelector = d => d.ControllerTypeError.Value;
                }
                else
                {
                    // The first two bytes of the controller type object are compared in machine
                    // byte order. Descriptions without a type value never match.
                    controllerTypeSelector = d => d.ControllerTypeValue == BitConverter.ToUInt16(controllerType, 0);
                }

                foundControllers = foundControllers.Where(controllerTypeSelector).ToArray();
            }

            // Several remaining candidates are treated as a definition error. No candidates at all
            // gives null instead.
            if (foundControllers.Length > 1)
            {
                throw new InvalidOperationException("Controllers definition is invalid.");
            }

            return foundControllers.FirstOrDefault()?.ControllerType;
        }

        /// <summary>
        /// Determines which items in client application should be update.
        /// </summary>
        /// <param name="communicationState">Communication state which should be have been parsed.</param>
        /// <param name="index">Index of bytes from which should be communication state parsed.</param>
        /// <returns>Items which should be updated.</returns>
        public static UpdateItem CheckUpdate(byte[] communicationState, int index = 0)
        {
            // Four bytes are read starting at index, so the array needs index + 4 bytes.
            CommunicationState state = CommunicationState.Load(BitConverter.ToUInt32(communicationState, index));

            // Zero means nothing needs updating.
            UpdateItem item = 0;
            // A changed alarm list and a new alarm record both map to the same item.
            if (state.IsAlarmListChanged || state.IsNewAlarmListRecord)
            {
                item |= UpdateItem.AlarmList;
            }

            if (state.IsDiagnosticCodesChanged)
            {
                item |= UpdateItem.DiagnosticCodes;
            }

            // Both a new record and an emptied history require reloading the history.
            if (state.IsNewHistoryRecord || state.IsHistoryEmptied)
            {
                item |= UpdateItem.History;
            }

            if (state.IsPParameterChanged)
            {
                item |= UpdateItem.ParametersP;
            }

            if (state.IsRParameterChanged)
            {
                item |= UpdateItem.ParametersR;
            }

            return item;
        }
    }
}
