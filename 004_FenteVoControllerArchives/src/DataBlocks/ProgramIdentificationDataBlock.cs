using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Archives.DataBlocks
{
    /// <summary>
    /// Represents Program identification data block.
    /// </summary>
    public class ProgramIdentificationDataBlock : DataBlock
    {
        public ProgramCode ProgramCode { get; set; }
        public ApplicationVersion ProgramVersion { get; set; }

        // Save DataBlock to Stream
        public override uint Save(BinaryWriter binaryWriter, uint dataAddress)
        {
            // The data is always 5 bytes: one code byte, then two ushort values.
            uint dataSize = 0;

            const uint filesize = 5;

            SaveDataHeader(binaryWriter, dataAddress, filesize);
            // Data
            binaryWriter.SaveAndSetPosition(dataAddress);
            dataSize += 1;
            binaryWriter.Write((byte) ProgramCode);
            // For example, version 5.2 is stored as 502 and patch 3 build 14 as 3014; the values
            // must fit in a ushort.
            ushort hwVersion = (ushort) (ProgramVersion.Major * 100 + ProgramVersion.Minor);
            ushort swVersion = (ushort) (ProgramVersion.Patch * 1000 + ProgramVersion.Build);
            binaryWriter.Write(hwVersion);
            dataSize += 2;
            binaryWriter.Write(swVersion);
            dataSize += 2;

            binaryWriter.RestorePosition();

            return dataSize;
        }

        protected override void LoadData(BinaryReader reader, uint size)
        {
            base.LoadData(reader, size);
            // Program code
            ProgramCode = (ProgramCode) reader.ReadByte();

            // It seems that there is a mistake in unit64 byte order
            // on some MCP device (eg. IG-MCP, or IS-MCO). Treatment this case
            // that form of error seems to be in communication stack.

            // hardware version - byte order is correct in big-endian.
            var hwVersion = reader.ReadUInt16();

            // software version - byte order is incorrect in big-endian
            var swVersion = reader.ReadUInt16();

            // Treatment the mistake - looking for value 500 (of HW revision) to determinate byte order
            if (hwVersion == BitsOperator.SwapBytes((ushort) 500) && ProgramCode == ProgramCode.MCDAQ)
            {
                // Mistake is existing!
                hwVersion = BitsOperator.SwapBytes(hwVersion);
                // Both words are swapped together, because the check on the first word decides the
                // byte order for the second.
                swVersion = BitsOperator.SwapBytes(swVersion);
            }

            // The raw words are passed unchanged; splitting them back into parts is up to
            // ApplicationVersion.
            ProgramVersion = new ApplicationVersion(hwVersion, swVersion);
        }
    }
}
