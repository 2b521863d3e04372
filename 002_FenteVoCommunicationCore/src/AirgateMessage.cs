/*
 * Encodes and decodes the Ethernet frame variant that starts with a version byte. The layout is:
 * version at 0, two-byte length at 1, the operation/address byte at 3, identifier at 4,
 * communication object at 5–6, then the optional block byte, the data and a two-byte CRC. Load
 * reuses the shared Message parsing with every offset one byte later than EthernetMessage. Save
 * writes the version before the inherited Ethernet header, so the CRC covers the version too.
 */
using System;
using System.Collections.Generic;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;

namespace FenteVo.Communication.Core
{
    public class AirgateMessage: EthernetMessage
    {
        private const byte SupportedVersion = 0;
        /// <summary>
        /// Bytes outside the length field: version 1, length 2, operation 1, identifier 1, object
        /// 2, CRC 2.
        /// </summary>
        public const int FixedLength = 9;

        public byte Version { get; private set; }

        public AirgateMessage(Message.Parameters parameters, byte identifier = 0, byte version = SupportedVersion)
            : base(parameters, identifier)
        {
            Version = version;
        }

        /// <summary>
        /// Hides EthernetMessage.GetDataLength because here the length sits at index 1, after the
        /// version byte.
        /// </summary>
        public static new int GetDataLength(byte[] buffer)
        {
            return BitConverter.ToUInt16(buffer, 1);
        }

        public static AirgateMessage Load(byte[] data)
        {
            byte identifier = default(byte);
            byte version = default(byte);

            // identifier and version are assigned inside the callback. C# evaluates constructor
            // arguments left to right, so both locals are read only after PrepareParameters has
            // run the callback.
            return new AirgateMessage(PrepareParameters(data, () => (Operation)BitsOperator.GetByte((UInt64)data[3], 0, 3),
                7, (Parameters parameters) =>
                {
                    // Same operation/address packing as the Ethernet frame, but in byte 3. The
                    // address is stored minus one, so a field value of 4 means address 5.
                    parameters.ControllerAddress = (byte)(BitsOperator.GetByte((UInt64)data[3], 3, 5) + 1);
                    parameters.CommunicationObject = (CommunicationObject)BitConverter.ToUInt16(data, 5);
                    identifier = data[4];
                    version = data[0];
                    // Any non-zero version is rejected. This check runs before the CRC comparison,
                    // and PrepareParameters rethrows a ConnectionException unwrapped.
                    if (version != SupportedVersion)
                        throw new ConnectionException(InternalError.InvalidAirgateMessageVersion);
                }), identifier, version);
        }

        public override byte[] Save()
        {
            List<byte> result = new List<byte>();

            // The version goes first so that the CRC computed in SaveDataAndCrc covers it along
            // with the Ethernet header.
            result.Add(Version);

            SaveEthernetMessageHeader(result);
            SaveDataAndCrc(result);

            return result.ToArray();
        }
    }
}
