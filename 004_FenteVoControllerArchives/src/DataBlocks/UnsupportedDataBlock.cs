/*
 * Keeps a block's payload as opaque bytes. LoadData reads exactly size bytes, and Save writes them
 * back unchanged at dataAddress under a header of the same length. Save returns that length so the
 * next block's data follows directly after.
 */
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Archives.DataBlocks
{
    /// <summary>
    /// Represents data block which is not supported by this library.
    /// </summary>
    public class UnsupportedDataBlock : DataBlock
    {
        private byte[] _data;

        public override uint Save(BinaryWriter binaryWriter, uint dataAddress)
        {
            var dataLength = (uint) _data.Length;

            SaveDataHeader(binaryWriter, dataAddress, dataLength);
            // Data
            binaryWriter.SaveAndSetPosition(dataAddress);
            binaryWriter.Write(_data);
            binaryWriter.RestorePosition();

            return dataLength;
        }

        protected override void LoadData(BinaryReader binaryReader, uint size)
        {
            base.LoadData(binaryReader, size);
            _data = binaryReader.ReadBytes(size);
        }
    }
}
