/*
 * Turns archives into streams and back, with file-based helpers built on two abstract stream
 * methods that subclasses implement. Load(fileName) builds a fresh MemoryArchive, while the
 * two-argument Load fills an archive supplied by the caller.
 */
using System.IO;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Archives
{
    public abstract class MemoryArchiveSerializer
    {
        public MemoryArchive Load(string fileName)
        {
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return Deserialize(fileStream);
            }
        }

        public void Load(string fileName, MemoryArchive memoryArchive)
        {
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                Deserialize(fileStream, memoryArchive);
            }
        }

        public abstract void Deserialize(Stream stream, MemoryArchive memoryArchive);

        /// <summary>
        /// The new archive starts from the MemoryArchive constructor defaults before the subclass
        /// fills it.
        /// </summary>
        public MemoryArchive Deserialize(Stream stream)
        {
            MemoryArchive memoryArchive = new MemoryArchive();
            Deserialize(stream, memoryArchive);
            return memoryArchive;
        }

        /// <summary>
        /// FileMode.Create creates or truncates the file. The two-argument FileStream constructor
        /// opens it read-write, which the binary serializer needs because it seeks back and reads
        /// its own output to compute the CRC.
        /// </summary>
        public void Save(string fileName, MemoryArchive memoryArchive, ProgramIdentification programIdentification)
        {
            FileStream fileStream = new FileStream(fileName, FileMode.Create);
            Serialize(fileStream, memoryArchive, programIdentification);
            fileStream.Close();
        }

        public abstract void Serialize(Stream stream, MemoryArchive memoryArchive, ProgramIdentification programIdentification);
    }
}
