/*
 * Stores an ECU alarm list as a length-prefixed byte array. Save writes the block header, then a
 * 4-byte count and the bytes at dataAddress. It returns the total so DataBlockCollection.Save can
 * advance the next block's address. LoadData reads the count back and rejects any count larger
 * than the block size minus the prefix.
 */
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Archives.DataBlocks
{
    internal class ECUAlarmListDataBlock : DataBlock
    {
        internal byte[] AlarmList { get; set; }

        // Save DataBlock to Stream
        public override uint Save(BinaryWriter binaryWriter, uint dataAddress)
        {
            var alListLength = (uint) AlarmList.Length;
            // The prefix is counted in the size, so a 10-byte list gives 14 bytes of data.
            var dataLength = (uint) (4 + alListLength);

            SaveDataHeader(binaryWriter, dataAddress, dataLength);
            // DataSave
            binaryWriter.SaveAndSetPosition(dataAddress);

            binaryWriter.Write(alListLength);
            binaryWriter.Write(AlarmList);

            binaryWriter.RestorePosition();

            return dataLength;
        }

        protected override void LoadData(BinaryReader binaryReader, uint size)
        {
            base.LoadData(binaryReader, size);
            uint alListSize = binaryReader.ReadUInt32();
            if (size < 4 || alListSize > size - 4)
            {
                throw new System.IO.InvalidDataException("Invalid alarm list length.");
            }

            AlarmList = binaryReader.ReadBytes(alListSize);
        }
    }
}
