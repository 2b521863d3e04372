/*
 * Stores an alarm list as a data block whose payload is one alarm-list type byte, a 32-bit length
 * and the list bytes, so the payload is always 5 bytes longer than the list.
 */
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;

namespace FenteVo.Controller.Archives.DataBlocks
{
    public class AlarmListDataBlock : DataBlock
    {
        public byte[] AlarmList { get; internal set; }

        /// <summary>
        /// Writes the 16-byte header at the current position, writes the payload at dataAddress,
        /// then restores the position so the next header can follow; it returns the payload length,
        /// which is 37 for a 32-byte list.
        /// </summary>
        public override uint Save(BinaryWriter binaryWriter, uint dataAddress)
        {
            uint dataLength = 5 + (uint)AlarmList.Length;
            SaveDataHeader(binaryWriter, dataAddress, dataLength);
            binaryWriter.SaveAndSetPosition(dataAddress);
            binaryWriter.Write((byte)AlarmListHelper.GetAlarmListType(AlarmList));
            binaryWriter.Write((uint)AlarmList.Length);
            binaryWriter.Write(AlarmList);
            binaryWriter.RestorePosition();
            return dataLength;
        }

        protected override void LoadData(BinaryReader binaryReader, uint size)
        {
            base.LoadData(binaryReader, size);
            // The type byte is skipped because Save recomputes it from the list bytes.
            binaryReader.ReadByte();
            uint length = binaryReader.ReadUInt32();
            // The list must fit in the block after the 5 fixed bytes; a 37-byte block allows at
            // most 32.
            if (size < 5 || length > size - 5)
            {
                throw new System.IO.InvalidDataException("Alarm list length exceeds the data block size.");
            }

            AlarmList = binaryReader.ReadBytes(length);
        }
    }
}
