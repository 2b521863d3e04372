/*
 * Base for the archive's data blocks. Each block is described by a 16-byte header of four 32-bit
 * fields: format version, block identifier, absolute payload address and payload size. Load reads
 * one header, jumps to the payload address, builds the subclass that matches the identifier and
 * lets it read its payload. It then returns to just after the header so the next header can be
 * read. Save goes the other way: each subclass writes its header in place, writes its payload at
 * the given address and returns the payload length.
 */
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Archives.DataBlocks
{
    public abstract class DataBlock
    {
        public const int LastSupportedVersion = 0;

        protected DataBlock()
        {
            HeaderVersion = LastSupportedVersion;
        }

        public static uint HeaderSize => 16u;

        public DataBlockType DataBlockType => (DataBlockType)HeaderIdentifier;

        public uint HeaderIdentifier { get; internal set; }

        public uint HeaderVersion { get; private set; }

        public static DataBlock Load(BinaryReader binaryReader)
        {
            uint headerVersion = binaryReader.ReadUInt32();
            // Only version 0 headers are read; a newer version throws NotSupportedException rather
            // than being read with an unknown layout.
            if (headerVersion > LastSupportedVersion)
            {
                throw new System.NotSupportedException("This format version isn't supported.");
            }

            uint headerIdentifier = binaryReader.ReadUInt32();
            uint dataAddress = binaryReader.ReadUInt32();
            uint dataSize = binaryReader.ReadUInt32();

            DataBlock CreateDataBlock()
            {
                DataBlock dataBlock;
                switch ((DataBlockType)headerIdentifier)
                {
                    case DataBlockType.TextNote:
                        dataBlock = new TextNoteDataBlock();
                        break;
                    case DataBlockType.AlarmList:
                        dataBlock = new AlarmListDataBlock();
                        break;
                    case DataBlockType.ProgramIdentification:
                        dataBlock = new ProgramIdentificationDataBlock();
                        break;
                    case DataBlockType.UncommonObjectsData:
                        dataBlock = new UncommonObjectsDataBlock();
                        break;
                    case DataBlockType.ECUAlarmList:
                        dataBlock = new ECUAlarmListDataBlock();
                        break;
                    case DataBlockType.Logs:
                        dataBlock = new LogsDataBlock();
                        break;
                    // Unknown identifiers become UnsupportedDataBlock, and every block stores its
                    // original identifier below so it can be written out again.
                    default:
                        dataBlock = new UnsupportedDataBlock();
                        break;
                }

                dataBlock.HeaderIdentifier = headerIdentifier;
                dataBlock.HeaderVersion = headerVersion;
                dataBlock.LoadData(binaryReader, dataSize);
                return dataBlock;
            }

            // The payload is read at its own address; restoring the position afterwards leaves the
            // reader at the next header.
            binaryReader.SaveAndSetPosition(dataAddress);
            DataBlock result = CreateDataBlock();
            binaryReader.RestorePosition();
            return result;
        }

        /// <summary>
        /// Shared check that subclasses call before reading their payload: sizes above int.MaxValue
        /// are rejected.
        /// </summary>
        protected virtual void LoadData(BinaryReader binaryReader, uint size)
        {
            if (size > int.MaxValue)
            {
                throw new System.ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Implementations write the header at the current position and the payload at dataAddress,
        /// then return the payload length.
        /// </summary>
        public abstract uint Save(BinaryWriter binaryWriter, uint dataAddress);

        /// <summary>
        /// The field order must match the reads in Load.
        /// </summary>
        internal void SaveDataHeader(BinaryWriter binaryWriter, uint dataAddress, uint dataLength)
        {
            binaryWriter.Write(HeaderVersion);
            binaryWriter.Write(HeaderIdentifier);
            binaryWriter.Write(dataAddress);
            binaryWriter.Write(dataLength);
        }
    }
}
