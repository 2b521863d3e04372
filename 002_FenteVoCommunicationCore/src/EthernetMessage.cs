/*
 * Encodes and decodes the Ethernet message frame. The layout is: two-byte length, a byte packing
 * the operation and controller address, an identifier byte, the two-byte communication object,
 * then the optional block byte, the data and a two-byte CRC written by Message.SaveDataAndCrc.
 * Load hands its offsets to Message.PrepareParameters and fills the frame-specific fields in the
 * callback. SaveEthernetMessageHeader is shared with AirgateMessage, which puts a version byte
 * before it.
 */
using System;
using System.Collections.Generic;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;

namespace FenteVo.Communication.Core
{
    public class EthernetMessage : Message
    {
        /// <summary>
        /// Bytes outside the length field: length 2, operation 1, identifier 1, object 2, CRC 2.
        /// </summary>
        public const int FixedLength = 8;

        public byte Identifier { get; private set; }

        public EthernetMessage(Parameters parameters, byte identifier = 0)
            : base(parameters)
        {
            Identifier = identifier;
        }

        public static int GetDataLength(byte[] buffer)
        {
            return BitConverter.ToUInt16(buffer, 0);
        }

        public static EthernetMessage Load(byte[] data)
        {
            byte identifier = default(byte);

            // Data starts at index 6. The identifier local is set in the callback and read as the
            // constructor argument only after PrepareParameters returns.
            return new EthernetMessage(PrepareParameters(data, () => (Operation)BitsOperator.GetByte((UInt64)data[2], 0, 3),
                6, (Parameters parameters) =>
                {
                    // The address is stored minus one in five bits, so field values 0 to 31 map to
                    // addresses 1 to 32.
                    parameters.ControllerAddress = (byte)(BitsOperator.GetByte((UInt64)data[2], 3, 5) + 1);
                    parameters.CommunicationObject = (CommunicationObject)BitConverter.ToUInt16(data, 4);
                    identifier = data[3];
                }), identifier);
        }

        public override byte[] Save()
        {
            List<byte> result = new List<byte>();
            SaveEthernetMessageHeader(result);
            SaveDataAndCrc(result);
            return result.ToArray();
        }

        protected void SaveEthernetMessageHeader(List<byte> data)
        {
            // The length field counts only the block byte and the data; 10 data bytes in a block
            // message give 11.
            data.AddRange(BitConverter.GetBytes((UInt16)(Data.Length + (BlockIndex.HasValue ? 1 : 0))));

            byte operation = 0;
            operation = BitsOperator.SetBits(operation, (byte)MessageOperation, 0, 3);
            // Subtracting one matches the plus one in Load; address 1 is written as 0.
            operation = BitsOperator.SetBits(operation, (byte)(ControllerAddress - 1), 3, 5);
            data.Add(operation);

            data.Add(Identifier);
            data.AddRange(BitConverter.GetBytes((UInt16)CommunicationObject));
        }
    }
}
