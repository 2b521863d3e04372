/*
 * Holds uncommon objects stored as a 4-byte count followed by each object's bytes. Save first
 * serializes every object into a memory stream, so the total length is known before the header is
 * written. It then writes the count and the copied bytes at dataAddress. LoadData reads the count,
 * checks it against the block size and parses that many entries with UncommonObjectData.Load.
 */
using System.Collections.Generic;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Archives.DataBlocks
{
    internal class UncommonObjectsDataBlock : DataBlock
    {
        public List<UncommonObjectData> ObjectsData { get; } = new List<UncommonObjectData>();

        // Save DataBlock to Stream
        public override uint Save(BinaryWriter binaryWriter, uint dataAddress)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                // DataSave
                foreach (var uncommonObjectData in ObjectsData)
                {
                    uncommonObjectData.Save(stream);
                }


                // Two objects that serialize to 9 bytes in total give a size of 13.
                uint size = 4 + (uint) stream.Length;

                SaveDataHeader(binaryWriter, dataAddress, size);
                binaryWriter.SaveAndSetPosition(dataAddress);
                binaryWriter.Write((uint) ObjectsData.Count);
                // After the Save calls the memory stream sits at its end, so without this rewind
                // CopyTo would copy nothing.
                stream.Position = 0;
                stream.CopyTo(binaryWriter.BaseStream);

                binaryWriter.RestorePosition();

                return size;
            }
        }

        protected override void LoadData(BinaryReader reader, uint size)
        {
            var objectCount = reader.ReadUInt32();
            // Each object occupies at least 4 bytes (dummy, object number, storage length).
            if (size < 4 || objectCount > (size - 4) / 4)
            {
                throw new System.IO.InvalidDataException("Invalid uncommon objects count.");
            }

            for (int i = 0; i < objectCount; i++)
            {
                ObjectsData.Add(UncommonObjectData.Load(reader));
            }
        }
    }
}
