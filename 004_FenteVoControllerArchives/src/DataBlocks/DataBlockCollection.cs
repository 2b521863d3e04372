using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FenteVo.Controller.Archives.DataBlocks
{
    /// <summary>
    /// Represents collection of <see cref="DataBlock"/> objects which can be loaded from or stored to ARC file.
    /// </summary>
    public class DataBlockCollection : List<DataBlock>
    {
        #region Constants

        /// <summary>
        /// Files whose header version is greater than this value are rejected on load; version 0 is
        /// the only one accepted.
        /// </summary>
        private const uint SupportedHeaderVersion = 0;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets AL list content. You can replace AL list content with new one when this property is set.
        /// Value null indicates that AL list not exists.
        /// <para>Note: Use <see cref="ECUAlarmList"/> for Gen-Sets or <see cref="AlarmList"/> for Engine controller.</para>
        /// </summary>
        public byte[] AlarmList
        {
            get => Find<AlarmListDataBlock>()?.AlarmList;
            // Setting null removes every alarm list block; any other value replaces the data of
            // the first such block or appends a new one.
            set
            {
                if (value == null)
                {
                    RemoveAll(b => b.DataBlockType == DataBlockType.AlarmList);
                }
                else
                {
                    var alarmListBlock = FindOrCreate<AlarmListDataBlock>(DataBlockType.AlarmList);
                    alarmListBlock.AlarmList = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets text note content. You can replace text not content with new one when this property is set.
        /// Value null indicates that text note not exists.
        /// </summary>
        public string TextNote
        {
            get => Find<TextNoteDataBlock>()?.TextNote;
            // Setting null removes every text note block; any other value replaces the text of the
            // first such block or appends a new one.
            set
            {
                if (value == null)
                {
                    RemoveAll(b => b.DataBlockType == DataBlockType.TextNote);
                }
                else
                {
                    var textNoteBlock = FindOrCreate<TextNoteDataBlock>(DataBlockType.TextNote);
                    textNoteBlock.TextNote = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets program Identification article. Value null indicates that property not exits.
        /// </summary>
        public Cooperation.ProgramIdentification ProgramIdentification
        {
            get
            {
                var programIdentificationBlock = Find<ProgramIdentificationDataBlock>();
                return programIdentificationBlock == null
                    ? null
                    : new Cooperation.ProgramIdentification(programIdentificationBlock.ProgramCode,
                        programIdentificationBlock.ProgramVersion);
            }
            // Setting null removes the block; otherwise code and version are copied into the first
            // existing block or a newly appended one.
            set
            {
                if (value == null)
                {
                    RemoveAll(b => b.DataBlockType == DataBlockType.ProgramIdentification);
                }
                else
                {
                    var programIdentificationBlock =
                        FindOrCreate<ProgramIdentificationDataBlock>(DataBlockType.ProgramIdentification);
                    programIdentificationBlock.ProgramCode = value.Code;
                    programIdentificationBlock.ProgramVersion = value.Version;
                }
            }
        }

        /// <summary>
        /// Gets or sets user defined objects.
        /// <para>Note: These objects are not supported by current program but user can use it with ToolsHost.</para>
        /// </summary>
        public List<UncommonObjectData> UncommonObjectsData
        {
            get => Find<UncommonObjectsDataBlock>()?.ObjectsData;
            // The list's items are copied into the block's own list, so later changes to the
            // passed list do not reach the block.
            set
            {
                if (value == null)
                {
                    RemoveAll(b => b.DataBlockType == DataBlockType.UncommonObjectsData);
                }
                else
                {
                    var uncommonObjectsDataBlock =
                        FindOrCreate<UncommonObjectsDataBlock>(DataBlockType.UncommonObjectsData);
                    // Clearing first makes the setter a full replacement rather than an append.
                    uncommonObjectsDataBlock.ObjectsData.Clear();
                    uncommonObjectsDataBlock.ObjectsData.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets ECU AL list content for Gen-Sets. You can replace AL list content with new one when this property is set.
        /// Value null indicates that AL list not exists.
        /// <para>Note: Use <see cref="AlarmList"/> for Engine controllers.</para>
        /// </summary>
        public byte[] ECUAlarmList
        {
            get => Find<ECUAlarmListDataBlock>()?.AlarmList;
            // Works the same way as AlarmList, but on the separate ECU alarm list block type.
            set
            {
                if (value == null)
                {
                    RemoveAll(b => b.DataBlockType == DataBlockType.ECUAlarmList);
                }
                else
                {
                    var alarmListBlock = FindOrCreate<ECUAlarmListDataBlock>(DataBlockType.ECUAlarmList);
                    alarmListBlock.AlarmList = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets logs content.
        /// </summary>
        internal byte[] Logs
        {
            get => Find<LogsDataBlock>()?.Logs;
            set
            {
                if (value == null)
                {
                    RemoveAll(b => b.DataBlockType == DataBlockType.Logs);
                }
                else
                {
                    var logsDataBlock = FindOrCreate<LogsDataBlock>(DataBlockType.Logs);
                    logsDataBlock.Logs = value;
                }
            }
        }

        /// <summary>
        /// Gets read header version of last loaded ARC file.
        /// </summary>
        public uint HeaderVersion { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Load data blocks from archive file stream.
        /// </summary>
        /// <param name="stream">File stream in which archive is stored (access must be at least read).</param>
        public void Load(Stream stream)
        {
            // Blocks from an earlier load or from the setters are dropped, so a failed load can
            // leave the collection partly filled.
            Clear();

            using (var reader = new Cooperation.IO.BinaryReader(stream, true))
            {
                // 1) Archive header start
                HeaderVersion = reader.ReadUInt32();
                if (HeaderVersion > SupportedHeaderVersion)
                {
                    // Archive header version is invalid or not supported!
                    throw new ArgumentOutOfRangeException(nameof(stream), "Invalid header version.");
                }

                // The stored header size is ignored; blocks are read with the fixed layout that
                // DataBlock.Load expects.
                reader.ReadUInt32(); // DataBlockHeaderLength - length of one data block header - no need

                var dataBlockTableAddress = reader.ReadUInt32();
                var dataBlocksCount = reader.ReadUInt32();

                // 2) Load DataBlocks

                stream.Position = dataBlockTableAddress;

                // Blocks are read one after another from the table address, so the table must be
                // contiguous.
                for (uint i = 0; i < dataBlocksCount; i++)
                {
                    var dataBlock = DataBlock.Load(reader);

                    // Alarm lists with zero length are dropped, so a later save does not write
                    // them back.
                    if (dataBlock is AlarmListDataBlock alarmListDataBlock && alarmListDataBlock.AlarmList.Length == 0
                    ) continue;

                    if (dataBlock is ECUAlarmListDataBlock ecuAlarmListDataBlock &&
                        ecuAlarmListDataBlock.AlarmList.Length == 0) continue;

                    Add(dataBlock);
                }
            }
        }

        /// <summary>
        /// Save data blocks to archive file stream.
        /// </summary>
        /// <param name="stream">File stream in which archive will be stored (access must be read/write).</param>
        public void Save(Stream stream)
        {
            using (var binaryWriter = new Cooperation.IO.BinaryWriter(stream, true))
            {
                // 1) Archive header start
                binaryWriter.Write(HeaderVersion);
                // The header takes 16 bytes, four uint fields, and the block table follows it
                // directly.
                binaryWriter.Write(DataBlock.HeaderSize);
                // The position is 8 bytes before the end of the header, because two uint fields
                // follow, so the table starts just after them. Starting at 0 the value is 16.
                binaryWriter.Write((uint) (stream.Position + 8)); // BlockTablePosition to DataBlockHeader)
                binaryWriter.Write(Count); // DataBlockCount

                // 2) Save DataBlocks List
                var dataAddress = (uint) (stream.Position + Count * DataBlock.HeaderSize);
                foreach (var dataBlock in this)
                {
                    // Each block writes its table entry at the current writer position and its
                    // data at dataAddress, then returns the data size so the next block's data
                    // comes right after it.
                    dataAddress += dataBlock.Save(binaryWriter, dataAddress);
                }

                // The stream is left at the end of the written data, not at the end of the table.
                stream.Position = dataAddress;
            }
        }

        #endregion

        #region Private Methods

        private T Find<T>() where T : DataBlock
        {
            return this.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Only the first block of the type is reused; new blocks get their identifier from the
        /// enum value.
        /// </summary>
        private TDataBlock FindOrCreate<TDataBlock>(DataBlockType blockType) where TDataBlock : DataBlock, new()
        {
            var dataBlock = Find<TDataBlock>();
            if (dataBlock == null)
            {
                dataBlock = new TDataBlock
                {
                    HeaderIdentifier = (uint) blockType
                };

                Add(dataBlock);
            }

            return dataBlock;
        }

        #endregion
    }
}
