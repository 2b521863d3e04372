/*
 * Stores a text note encoded with Encoding.Default, preceded by its byte count. Save writes the
 * header, the 4-byte count and the bytes, and returns the count plus 4. LoadData reads the count
 * back and checks it before decoding.
 */
using System.Text;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Archives.DataBlocks
{
    /// <summary>
    /// Represents generic text note in archive file.
    /// </summary>
    public class TextNoteDataBlock : DataBlock
    {
        /// <summary>
        /// Gets or sets text note in string format.
        /// </summary>
        public string TextNote { get; set; }

        // Save DataBlock to Stream
        public override uint Save(BinaryWriter binaryWriter, uint dataAddress)
        {
            var textNoteBytes = Encoding.Default.GetBytes(TextNote);
            // The size comes from the encoded byte count, not the character count, so 5 encoded
            // bytes give textNoteSize 9.
            var textNoteSize = (uint) (4 + textNoteBytes.Length);

            SaveDataHeader(binaryWriter, dataAddress, textNoteSize);
            // Data
            binaryWriter.SaveAndSetPosition(dataAddress);
            binaryWriter.Write((uint) textNoteBytes.Length);
            binaryWriter.Write(textNoteBytes);
            binaryWriter.RestorePosition();

            return textNoteSize;
        }

        protected override void LoadData(BinaryReader reader, uint size)
        {
            base.LoadData(reader, size);

            // 1) Read string
            var strLength = reader.ReadInt32();
            // Rejects negative counts, blocks too small to hold the prefix, and counts larger than
            // the size - 4 bytes that follow the prefix.
            if (strLength < 0 || size < 4 || (uint) strLength > size - 4)
            {
                throw new System.IO.InvalidDataException("Invalid text note length.");
            }

            TextNote = reader.ReadString(strLength, Encoding.Default);
        }
    }
}
