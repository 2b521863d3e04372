/*
 * Holds one history section of an archive and converts it to and from bytes. The layout is a
 * 16-bit header word with a client-request flag in bit 15 and the column count in bits 0–9, then
 * one 16-bit communication-object number per column, then raw data. Load and Save use the same
 * layout. Size predicts the byte count that Save will produce, and the archive header stores that
 * count before the section is written.
 */
using System.Collections.Generic;
using System.IO;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;
using BinaryWriter = FenteVo.Cooperation.IO.BinaryWriter;

namespace FenteVo.Controller.Archives
{
    public class BinaryHistory
    {
        private const byte HeaderSize = 2;

        public bool IsClientRequest { get; set; } = false;

        public List<BinaryHistoryColumn> Columns { get; } = new List<BinaryHistoryColumn>();

        public byte[] Data { get; set; } = new byte[0];

        /// <summary>
        /// For 3 columns and 10 data bytes this is 2 + 3 × 2 + 10 = 18.
        /// </summary>
        public uint Size => (uint)(HeaderSize + (Columns.Count * 2) + Data.Length);

        public void Load(Stream stream, uint historyLength)
        {
            // A zero length means the archive has no history section, so the object keeps its
            // defaults.
            if (historyLength == 0)
                return;

            if (historyLength > stream.Length - stream.Position)
                throw new InvalidDataException("History exceeds the archive length.");

            using (BinaryReader binaryReader = new BinaryReader(stream, true))
            {
                ushort byteWithFlag = binaryReader.ReadUInt16();
                IsClientRequest = BitsOperator.GetBit(byteWithFlag, 15);
                ushort countOfColumns = BitsOperator.GetUInt16(byteWithFlag, 0, 10);
                for (int i = 0; i < countOfColumns; i++)
                {
                    Columns.Add(new BinaryHistoryColumn(binaryReader.ReadUInt16()));
                }

                // The header can only be checked after the columns are read, because its length
                // depends on the count; for example, 3 columns need at least 8 bytes.
                uint headerLength = (uint)(HeaderSize + (2 * countOfColumns));
                if (historyLength < headerLength)
                    throw new InvalidDataException("History length is smaller than its header.");

                // Everything after the header up to historyLength is data; with a length of 18 and
                // 3 columns, that is 10 bytes.
                Data = binaryReader.ReadBytes(historyLength - headerLength);
            }
        }

        public void Save(Stream stream)
        {
            using (BinaryWriter binaryWriter = new BinaryWriter(stream, true))
            {
                // The flag and the count share one word and are combined before writing, mirroring
                // how Load splits them.
                ushort byteWithFlag = ((ushort)0).SetBit(IsClientRequest, 15);
                binaryWriter.Write(byteWithFlag.SetBits((ushort)Columns.Count, 0, 10));
                for (int i = 0; i < Columns.Count; i++)
                {
                    Columns[i].Save(binaryWriter);
                }

                binaryWriter.Write(Data);
            }
        }
    }
}
