/*
 * Reads one setpoint record in the layout CommunicationObjectData.Save writes: a leading byte, the
 * 16-bit communication object, a length byte and that many storage bytes. The leading byte is
 * discarded; Save always writes it as zero. Each call leaves the stream at the start of the next
 * record.
 */
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;
using System.IO;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;

namespace FenteVo.Controller.Archives
{
    public class SetpointData : CommunicationObjectData
    {
        public SetpointData(CommunicationObject communicationObject, byte[] storage) : base(communicationObject, storage)
        {
        }

        public static SetpointData Load(Stream stream)
        {
            using (BinaryReader binaryReader = new BinaryReader(stream, true))
            {
                binaryReader.ReadByte();
                ushort co = binaryReader.ReadUInt16();
                byte size = binaryReader.ReadByte();
                byte[] data = binaryReader.ReadBytes(size);
                return new SetpointData((CommunicationObject)co, data);
            }
        }
    }
}
