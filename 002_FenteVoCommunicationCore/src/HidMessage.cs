/*
 * Encodes and decodes the message frame carried over USB HID. The layout is: a two-byte length
 * whose low 11 bits count the block byte plus data, then an operation byte whose upper field holds
 * the format version, a byte with the controller address minus one, the two-byte communication
 * object, the optional block byte, the data and the CRC. Load parses through
 * Message.PrepareParameters and rejects any version other than 0; Save rebuilds the same layout.
 * HidQueue calls GetDataLength on the first report of each message to size its reassembly buffer.
 */
using System;
using System.Collections.Generic;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;

namespace FenteVo.Communication.Core
{
    public class HidMessage : Message
    {
        private const byte SupportedVersion = 0;

        public byte Version { get; private set; }
        
        public HidMessage(Parameters parameters, byte version = SupportedVersion)
            : base(parameters)
        {
            Version = version;
        }

        public static int GetDataLength(byte[] buffer, int offset)
        {
            // Only 11 bits count as length, so the upper five bits are ignored: a raw value of
            // 0x0812 yields 0x012, which is 18.
            int dataMask = 0x07FF;
            return BitConverter.ToUInt16(buffer, offset) & dataMask;
        }

        public static HidMessage Load(byte[] data)
        {
            byte version = default(byte);

            // The operation comes from the field at offset 0, width 3 of byte 2, and the version
            // from offset 5, width 3 of the same byte. Data starts at index 6.
            return new HidMessage(PrepareParameters(data, () => (Operation)BitsOperator.GetByte((UInt64)data[2], 0, 3),
                6, (Parameters parameters) =>
                {
                    // Unlike the Ethernet and RS232 frames, the address has its own byte (offset
                    // 0, width 5 of byte 3), stored minus one.
                    parameters.ControllerAddress = (byte)(BitsOperator.GetByte((UInt64)data[3], 0, 5) + 1);
                    parameters.CommunicationObject = (CommunicationObject)BitConverter.ToUInt16(data, 4);
                    version = BitsOperator.GetByte((UInt64) data[2], 5, 3);
                    // Thrown as ConnectionException so that PrepareParameters passes it on rather
                    // than reporting DataNotParsable. When this fires, the CRC has not yet been
                    // checked.
                    if (version != SupportedVersion)
                        throw new ConnectionException(InternalError.InvalidHidMessageVersion);
                }), version);
        }

        public override byte[] Save()
        {
            List<byte> result = new List<byte>();
            result.AddRange(BitConverter.GetBytes((UInt16)(Data.Length + (BlockIndex.HasValue ? 1 : 0))));

            
            byte operation = 0;
            operation = BitsOperator.SetBits(operation, (byte)MessageOperation, 0, 5);
            operation = BitsOperator.SetBits(operation, Version, 5, 3);
            result.Add(operation);

            // The whole byte holds the address minus one; in unchecked arithmetic an address of 0
            // would be written as 255.
            result.Add((byte)(ControllerAddress - 1));
            result.AddRange(BitConverter.GetBytes((ushort)CommunicationObject));

            SaveDataAndCrc(result);

            return result.ToArray();
        }
    }
}
