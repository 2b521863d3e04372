using FenteVo.Cooperation;

namespace FenteVo.Controller.Configuration.EcuUnit
{
    public interface IEcuUnitDescription
    {
        IName NameDescription { get; }

        /// <summary>
        /// Version of the ECU description file the unit was configured from.
        /// </summary>
        ApplicationVersion EsfVersion { get; }

        /// <summary>
        /// Bus addresses of the unit and of the controller toward it; null when the table gives none.
        /// </summary>
        int? SourceAddress { get; }
        int? TargetAddress { get; }
    }

    /// <summary>
    /// An engine control unit that the configuration talks to.
    /// </summary>
    public class EcuUnitDescription : IEcuUnitDescription
    {
        /// <summary>
        /// A unit given by its ECU list file (older tables).
        /// </summary>
        public EcuUnitDescription(ushort fileId, EcuListDetails ecuListDetails, ApplicationVersion esfVersion, bool ignoreLamps)
        {
            FileId = fileId;
            EcuListDetails = ecuListDetails;
            EsfVersion = esfVersion;
            IgnoreLamps = ignoreLamps;
        }

        /// <summary>
        /// A unit of the ECU unit subtable.
        /// </summary>
        public EcuUnitDescription(IName nameDescription, ApplicationVersion esfVersion, byte busyStateTimeout, byte cooldownTimeMax, ushort ecuUnitType,
            byte communicationInterfaceCount, EcuIOCounts ioCounts, bool? isWebSupervisionAllowed, bool? isWebMonitoringAllowed)
        {
            NameDescription = nameDescription;
            EsfVersion = esfVersion;
            BusyStateTimeout = busyStateTimeout;
            CooldownTimeMax = cooldownTimeMax;
            EcuUnitType = ecuUnitType;
            CommunicationInterfaceCount = communicationInterfaceCount;
            IOCounts = ioCounts;
            IsWebSupervisionAllowed = isWebSupervisionAllowed;
            IsWebMonitoringAllowed = isWebMonitoringAllowed;
        }

        public IName NameDescription { get; }
        public ApplicationVersion EsfVersion { get; }
        public int? SourceAddress { get; set; }
        public int? TargetAddress { get; set; }
        public ushort FileId { get; }
        public EcuListDetails EcuListDetails { get; }
        public bool IgnoreLamps { get; }
        public byte BusyStateTimeout { get; }
        public byte CooldownTimeMax { get; }
        public ushort EcuUnitType { get; }
        public byte CommunicationInterfaceCount { get; }
        public EcuIOCounts IOCounts { get; }
        public bool? IsWebSupervisionAllowed { get; }
        public bool? IsWebMonitoringAllowed { get; }
    }

    /// <summary>
    /// Counts of the unit's inputs and outputs, in the order of the table.
    /// </summary>
    public class EcuIOCounts
    {
        public EcuIOCounts(ushort binaryInputs, ushort binaryOutputs, ushort analogInputs, ushort analogOutputs, byte diagnosticLamps)
        {
            BinaryInputs = binaryInputs;
            BinaryOutputs = binaryOutputs;
            AnalogInputs = analogInputs;
            AnalogOutputs = analogOutputs;
            DiagnosticLamps = diagnosticLamps;
        }

        public ushort BinaryInputs { get; }
        public ushort BinaryOutputs { get; }
        public ushort AnalogInputs { get; }
        public ushort AnalogOutputs { get; }
        public byte DiagnosticLamps { get; }
    }

    /// <summary>
    /// The ECU list (tool table) the unit comes from.
    /// </summary>
    public class EcuListDetails
    {
        public EcuListDetails(byte toolTable, ApplicationVersion toolTableVersion)
        {
            ToolTable = toolTable;
            ToolTableVersion = toolTableVersion;
        }

        public byte ToolTable { get; }
        public ApplicationVersion ToolTableVersion { get; }
    }

    public class EcuUnitDescriptionCollection : DescriptionCollection<EcuUnitDescription>
    {
        public EcuUnitDescriptionCollection(ConfigurationTableTerminal cfgTab) : base(cfgTab)
        {
        }
    }
}
