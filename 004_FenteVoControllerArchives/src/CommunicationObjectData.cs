/*
 * Pairs a communication object with its raw storage bytes and writes them as a binary record: a
 * zero byte, the 16-bit object number, a one-byte length and the bytes. Contents can also come
 * from an XML element whose CommunicationObject holds a decimal number and whose Storage holds
 * comma-separated decimal bytes. Subclasses extend both the record and the XML reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;
using BinaryWriter = FenteVo.Cooperation.IO.BinaryWriter;

namespace FenteVo.Controller.Archives
{
    public class CommunicationObjectData
    {
        protected byte[] _storage;

        public CommunicationObjectData(CommunicationObject communicationObject, byte[] storage)
        {
            CommunicationObject = communicationObject;
            _storage = storage;
        }

        public CommunicationObject CommunicationObject { get; private set; }

        public virtual byte[] Storage
        {
            get { return _storage; }
            set { _storage = value; }
        }

        public virtual void LoadFromXML(XElement xElement)
        {
            CommunicationObject = (CommunicationObject)Convert.ToUInt16(xElement.Element("CommunicationObject").Value);
            Storage = ReadList(xElement.Element("Storage").Value).ToArray();
        }

        public virtual void Save(Stream stream)
        {
            using (BinaryWriter binaryWriter = new BinaryWriter(stream, true))
            {
                binaryWriter.Write((byte)0);
                binaryWriter.Write((ushort)CommunicationObject);
                binaryWriter.Write((byte)Storage.Length);
                binaryWriter.Write(Storage);
            }
        }

        /// <summary>
        /// Parses comma-separated decimal bytes, so "1,2,255" gives [1, 2, 255]; Convert.ToByte
        /// throws on a value above 255 or on a non-numeric part, and an empty line yields one empty
        /// part and therefore a FormatException.
        /// </summary>
        protected List<byte> ReadList(string line)
        {
            string[] values = line.Split(',');
            List<byte> list = new List<byte>();
            foreach (string value in values)
            {
                list.Add(Convert.ToByte(value));
            }

            return list;
        }
    }
}
