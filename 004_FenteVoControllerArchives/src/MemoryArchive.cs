/*
 * In-memory form of a controller archive, filled and written by MemoryArchiveBinarySerializer. The
 * constructor gives the configuration table, setpoint and value collections, history and ID string
 * non-null defaults, because Serialize reads their lengths and contents directly. AlarmList,
 * ConnectedModules, DiagnosticCodes, IdentificationChip, SerialNumber, TextNote and Logs may stay
 * null, and Serialize substitutes defaults for several of them.
 */
using System.Collections.Generic;
using FenteVo.Cooperation;
using FenteVo.Controller.Archives.DataBlocks;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Archives
{
    public class MemoryArchive
    {
        public MemoryArchive()
        {
            ConfigurationTable = new byte[0];
            SetpointsData = new SetpointDataCollection();
            ValuesData = new ValueDataCollection();
            History = new BinaryHistory();
            IdString = string.Empty;
        }

        public byte[] AlarmList { get; set; }

        public virtual byte[] ConfigurationTable { get; set; }

        public byte[] ConnectedModules { get; set; }

        public ControllerType Controller { get; set; }

        public byte[] DiagnosticCodes { get; set; }

        public BinaryHistory History { get; set; }

        public string IdString { get; set; }

        public byte[] IdentificationChip { get; set; }

        public ProgramIdentification ProgramIdentification { get; internal set; }

        public byte SelectedLanguageIdx { get; set; }

        public uint? SerialNumber { get; set; }

        public SetpointDataCollection SetpointsData { get; }

        public string TextNote { get; set; }

        public ValueDataCollection ValuesData { get; set; }

        /// <summary>
        /// Set by the serializer to the format version that was written or read.
        /// </summary>
        public byte Version { get; internal set; }

        public byte[] Logs { get; set; }

        public List<UncommonObjectData> UncommonObjectsData { get; } = new List<UncommonObjectData>();

        /// <summary>
        /// Holds blocks that were read from an archive but not recognised, so that saving writes
        /// them back.
        /// </summary>
        internal List<UnsupportedDataBlock> UnsupportedDataBlocks { get; } = new List<UnsupportedDataBlock>();
    }
}
