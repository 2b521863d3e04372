/*
 * A value record extends the setpoint layout with a state length byte and the state bytes; Load
 * and Save handle these after the common part. The Storage setter throws NotSupportedException,
 * yet construction still works because the base constructor assigns the backing field directly.
 */
using System;
using System.IO;
using System.Xml.Linq;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;
using BinaryWriter = FenteVo.Cooperation.IO.BinaryWriter;

namespace FenteVo.Controller.Archives
{
    public class ValueData : CommunicationObjectData
    {
        public ValueData(CommunicationObject communicationObject, byte[] storage, byte[] stateStorage) : base(communicationObject, storage)
        {
            StateStorage = stateStorage;
        }

        public override byte[] Storage
        {
            get { return _storage; }
            set { throw new NotSupportedException("Values can't be set"); }
        }

        public byte[] StateStorage { get; private set; }

        public static ValueData Load(Stream stream)
        {
            using (BinaryReader binaryReader = new BinaryReader(stream, true))
            {
                binaryReader.ReadByte();
                ushort co = binaryReader.ReadUInt16();
                byte size = binaryReader.ReadByte();
                byte[] data = binaryReader.ReadBytes(size);
                // The state part follows the storage bytes with its own one-byte length, so one
                // value record may hold up to 255 bytes in each part.
                byte stateSize = binaryReader.ReadByte();
                byte[] stateData = binaryReader.ReadBytes(stateSize);
                return new ValueData((CommunicationObject)co, data, stateData);
            }
        }

        public override void LoadFromXML(XElement xElement)
        {
            base.LoadFromXML(xElement);
            StateStorage = ReadList(xElement.Element("StateStorage").Value).ToArray();
        }

        public override void Save(Stream stream)
        {
            base.Save(stream);
            using (BinaryWriter binaryWriter = new BinaryWriter(stream, true))
            {
                // The state length takes one byte, matching the single-byte read in Load.
                binaryWriter.Write((byte)StateStorage.Length);
                binaryWriter.Write(StateStorage);
            }
        }
    }
}
