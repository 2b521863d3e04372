/*
 * Stores a list of peripheral modules as one version byte, one count byte, then count records in
 * the Periphery layout for that version. CheckDataLength lets callers reject a buffer before Load,
 * and Save writes the same header back from Version and Count.
 */
using System;
using System.Collections.Generic;
using System.IO;

using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Entities
{
    public class PeripheryList : List< Periphery >
    {
        private const Int32 LastSupportedVersion = 1;

        public Byte Version { get; set; }

        /// <summary>
        /// Accepts only an exact match: version 0 allows 4 bytes per record and any other version
        /// 8, so version 1 with count 3 needs 2 + 24 = 26 bytes. It does not check that the version
        /// is supported; Load does that.
        /// </summary>
        public static Boolean CheckDataLength(Byte[] data)
        {
            if (data.Length < 2)
            {
                return false;
            }
            
            Byte version = data[0];
            Byte count = data[1];
            Int32 length = 2 + (count * (version == 0 ? 4 : 8));
            
            return data.Length == length;
        }

        public static PeripheryList Load(Byte[] data, Dictionary<byte, string> moduleNames)
        {
            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(memoryStream))
                {
                    PeripheryList peripheryList = new PeripheryList
                    {
                        Version = binaryReader.ReadByte()
                    };

                    if (peripheryList.Version > LastSupportedVersion)
                    {
                        throw new NotSupportedException($"Unsupported periphery version: {peripheryList.Version}");
                    }

                    Byte count = binaryReader.ReadByte();

                    for (Int32 index = 0; index < count; index++)
                    {
                        peripheryList.Add(Periphery.Load(binaryReader, peripheryList.Version, moduleNames));
                    }

                    return peripheryList;
                }
            }
        }

        public Byte[] Save()
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (FenteVo.Cooperation.IO.BinaryWriter binaryWriter = new FenteVo.Cooperation.IO.BinaryWriter(memoryStream, true))
                {
                    binaryWriter.Write(Version);
                    // The count is stored in one byte, so a list of 256 entries writes 0.
                    binaryWriter.Write((Byte) Count);

                    foreach (Periphery periphery in this)
                    {
                        // Each entry is written with the list's Version, and a version above 1
                        // makes Periphery.Save throw.
                        periphery.Save(binaryWriter, Version);
                    }

                    return memoryStream.ToArray();
                }
            }
        }
    }
}
