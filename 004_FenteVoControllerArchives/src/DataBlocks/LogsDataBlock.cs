/*
 * Holds a raw log byte array with no length prefix. The header's size is the array length, Save
 * writes the bytes at dataAddress and returns that length, and LoadData reads back exactly size
 * bytes.
 */
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Archives.DataBlocks
{
    internal class LogsDataBlock : DataBlock
    {
        internal byte[] Logs { get; set; }

        // Save DataBlock to Stream
        public override uint Save(BinaryWriter binaryWriter, uint dataAddress)
        {
            uint logsLength = (uint) Logs.Length;

            SaveDataHeader(binaryWriter, dataAddress, logsLength);
            // DataSave
            binaryWriter.SaveAndSetPosition(dataAddress);

            binaryWriter.Write(Logs);

            binaryWriter.RestorePosition();

            return logsLength;
        }

        protected override void LoadData(BinaryReader binaryReader, uint size)
        {
            base.LoadData(binaryReader, size);
            Logs = binaryReader.ReadBytes(size);
        }
    }
}
