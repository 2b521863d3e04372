/*
 * Base class for all wire message formats. It holds the decoded fields, parses a received frame
 * through PrepareParameters and writes the shared trailer through SaveDataAndCrc. Each subclass
 * supplies an operation reader, the data offset and a callback for its own header fields, then
 * constructs itself from the filled Parameters. On saving, each subclass writes its header and
 * finishes with SaveDataAndCrc. Block transfers carry one extra byte whose low seven bits are the
 * block index and whose top bit marks the last block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;

namespace FenteVo.Communication.Core
{
    public abstract class Message
    {
        #region public properties

        public Type MessageType { get; }
        public Operation MessageOperation { get; }
        public byte ControllerAddress { get; }
        public CommunicationObject CommunicationObject { get; }
        public byte[] Data { get; }
        public byte? BlockIndex { get; }
        public bool? IsLastBlock { get; }

        #endregion

        #region public Interface

        public abstract byte[] Save();

        public override string ToString()
        {
            // Renders the saved bytes, so every call runs Save and computes the CRC again.
            return Conversion.ToString(Save());
        }

        #endregion

        #region protected and internal methods

        protected Message(Parameters parameters)
        {
            this.MessageType = parameters.MessageType;
            this.MessageOperation = parameters.MessageOperation;
            this.ControllerAddress = parameters.ControllerAddress;
            this.CommunicationObject = parameters.CommunicationObject;
            // ToArray makes a private copy, so later changes to the caller's array do not alter
            // the message. Null becomes an empty array, so Save never sees a null Data.
            this.Data = parameters.Data != null ? parameters.Data.ToArray() : new byte[] { };
            this.BlockIndex = parameters.BlockIndex;
            this.IsLastBlock = parameters.IsLastBlock;
        }

        internal static byte ModuloBlockIndex(uint blockIndex)
        {
            // The block index field has seven bits, so counters wrap at 128: block 130 is sent as
            // 2.
            return (byte)(blockIndex % 128u);
        }

        protected static Parameters PrepareParameters(byte[] data, Func<Operation> getOperation, int dataIndex, Action<Parameters> finishPrepare)
        {
            try
            {
                Operation operation = getOperation();
                // Only SendToBlock frames carry the block byte, and it sits where the data would
                // otherwise start.
                byte? blockByte = ((Operation)operation == Operation.SendToBlock) ? (byte?)data[dataIndex] : null;
                dataIndex += blockByte.HasValue ? 1 : 0;
                // Everything after the header and block byte, except the last two CRC bytes, is
                // data. A 14-byte Ethernet frame without a block byte has its data at indices 6 to
                // 11.
                int dataLength = data.Length - (dataIndex + 2);
                var result = new Parameters()
                {
                    MessageType = Type.ServerToClient,
                    MessageOperation = operation,
                    Data = data.SkipAndTake(dataIndex, dataLength).ToArray(),
                    BlockIndex = blockByte.HasValue ? (byte?)BitsOperator.GetByte(blockByte.Value, 0, 7) : null,
                    IsLastBlock = blockByte.HasValue ? (bool?)BitsOperator.GetBit(blockByte.Value, 7) : null,
                };
                // The subclass fields and version checks run before the CRC comparison, so their
                // errors take precedence over a bad CRC.
                finishPrepare(result);

                // The CRC covers every byte before it, header included.
                if (BitConverter.ToUInt16(data, data.Length - 2) != CyclicRedundancyCheck.Crc16(data, 0, data.Length - 2))
                    throw new ConnectionException(InternalError.InvalidCrc);

                return result;
            }
            catch (ConnectionException)
            {
                // Protocol errors pass through unchanged. Any other failure, such as reading past
                // the end of a too-short buffer, is reported as DataNotParsable with the original
                // as the inner exception.
                throw;
            }
            catch (Exception exception)
            {
                throw new ConnectionException(InternalError.DataNotParsable, exception);
            }
        }

        protected void SaveDataAndCrc(List<byte> data)
        {
            // The block byte is written only when both block fields are set. It goes after the
            // subclass header and before the data.
            if (BlockIndex.HasValue && IsLastBlock.HasValue)
            {
                byte dataBlock = 0;
                dataBlock = BitsOperator.SetBits(dataBlock, (byte)BlockIndex.Value, 0, 7);
                dataBlock = BitsOperator.SetBit(dataBlock, IsLastBlock.Value, 7);
                data.Add(dataBlock);
            }

            data.AddRange(Data);

            // Computed over everything already in the list, including the header the subclass
            // added.
            data.AddRange(BitConverter.GetBytes(CyclicRedundancyCheck.Crc16(data.ToArray(), 0, data.Count)));
        }

        #endregion

        #region Nested class (Parameters)

        public class Parameters
        {
            public Type MessageType { get; set; }
            public Operation MessageOperation { get; set; }
            /// <summary>
            /// Defaults to address 1, the smallest value the minus-one encodings in the subclasses
            /// can represent.
            /// </summary>
            public byte ControllerAddress { get; set; } = 1;
            public CommunicationObject CommunicationObject { get; set; }
            public byte[] Data { get; set; }
            public byte? BlockIndex { get; set; }
            public bool? IsLastBlock { get; set; }

            public Parameters() { }
        }

        #endregion

        #region Internal types definitions

        public enum Operation
        {
            SendMe = 0,
            SendTo = 1,
            SendToBlock = 2,
            Next = 3,
            /// <summary>
            /// Shares the value 3 with Next, so the two names cannot be told apart at run time; a
            /// test for one matches the other.
            /// </summary>
            Acknowledgment = 3,
            Error = 4,
            Repeat = 5,
            /// <summary>
            /// The names a request is built under: a write sends its data (SendTo), a read starts
            /// with SendMe and asks for each further block with Next.
            /// </summary>
            Normal = SendTo,
            Start = SendMe,
            GetFromBlock = Next,
        }

        public enum Type
        {
            /// <summary>
            /// Every message built by PrepareParameters gets this type.
            /// </summary>
            ServerToClient,
            ClientToServer,
        }

        #endregion
    }
}
