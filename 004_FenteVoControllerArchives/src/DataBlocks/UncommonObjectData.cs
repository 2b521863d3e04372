/*
 * Wraps a communication object number and its raw storage bytes as setpoint data. Load parses one
 * entry: a skipped byte, a 16-bit object number, a one-byte length and then that many storage
 * bytes. Because the length is one byte, storage read here is at most 255 bytes.
 */
using FenteVo.Controller.Common;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Archives.DataBlocks
{
    /// <summary>
    /// Represents data of uncommon object.
    /// </summary>
    public class UncommonObjectData : SetpointData
    {
        public UncommonObjectData(CommunicationObject communicationObject, byte[] storage) : base(communicationObject,
            storage)
        {
        }

        public static UncommonObjectData Load(BinaryReader reader)
        {
            reader.ReadByte(); // Dummy

            var cmpObjNumber = reader.ReadUInt16();
            byte storageLength = reader.ReadByte();
            var storage = reader.ReadBytes(storageLength, false);

            return new UncommonObjectData((CommunicationObject) cmpObjNumber, storage);
        }
    }
}
