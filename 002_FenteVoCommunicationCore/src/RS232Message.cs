/*
 * Encodes and decodes the serial-line message frame. The layout is: one length byte, a byte
 * packing the operation and the controller address minus one, a byte written as zero and not read
 * back, the two-byte communication object, then the optional block byte, the data and the CRC.
 * Load uses the shared Message parsing with the data at index 5. The frame has no identifier, so
 * MessageManager's identifier check never applies to it.
 */
using System;
using System.Collections.Generic;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;

namespace FenteVo.Communication.Core
{
    public class RS232Message: Message
    {
        /// <summary>
        /// Bytes outside the length field: length 1, operation 1, zero byte 1, object 2, CRC 2.
        /// </summary>
        public const int FixedLength = 7;

        public RS232Message(Parameters parameters)
            : base(parameters)
        {
        }

        public static int GetDataLength(byte[] buffer)
        {
            // A single byte, so the block byte plus data counted here ranges from 0 to 255.
            return buffer[0];
        }

        public static RS232Message Load(byte[] data)
        {
            return new RS232Message(PrepareParameters(data, () => (Operation) BitsOperator.GetByte((UInt64)data[1], 0, 3),
                5, (Parameters parameters) =>
                {
                    parameters.ControllerAddress = (byte) (BitsOperator.GetByte((UInt64) data[1], 3, 5) + 1);
                    parameters.CommunicationObject = (CommunicationObject) BitConverter.ToUInt16(data, 3);
                }));
        }

        public override byte[] Save()
        {
            List<byte> result = new List<byte>();
            result.Add((byte) (Data.Length + (BlockIndex.HasValue ? 1 : 0)));

            byte operation = 0;
            operation = BitsOperator.SetBits(operation, (byte) MessageOperation, 0, 3);
            operation = BitsOperator.SetBits(operation, (byte) (ControllerAddress - 1), 3, 5);
            result.Add(operation);

            // Index 2 is skipped by Load, which reads the object at index 3.
            result.Add((byte) 0);
            result.AddRange(BitConverter.GetBytes((ushort) CommunicationObject));
            
            SaveDataAndCrc(result);

            return result.ToArray();
        }
    }
}
