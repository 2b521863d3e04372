/*
 * Sends programming blocks to a device over a connection as a series of messages. Each message
 * holds at most MessageDataSize data bytes, preceded by the first MessageAddressSize bytes of its
 * target address. Write creates the progress tracker for the whole collection, rewinds each block
 * and hands it to WriteBlock. WriteBlock slices the block and calls WriteMessage for each slice,
 * then reports progress. WriteBlock relies on the tracker that Write creates, so Write must run
 * first.
 */
using System;
using System.IO;
using FenteVo.Cooperation;
using FenteVo.Controller.Common;
using FenteVo.Communication.Core.Terminals;
using FenteVo.Communication.Core.Contexts;

namespace FenteVo.Communication.Core.Programming
{
    class ProgrammingBlockWriter
    {
        /// <summary>
        /// A single buffer is reused for every full-size message, so its contents are overwritten
        /// on each send.
        /// </summary>
        private readonly byte[] _messageBuffer;
        private readonly IConnection _connection;
        private readonly IContext _context;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgrammingBlockWriter"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="communicationObject">The communication object.</param>
        /// <param name="maxDataSize">Maximum size of the data.</param>
        /// <param name="addressSize">Size of the address.</param>
        /// <param name="context">The context.</param>
        public ProgrammingBlockWriter(IConnection connection, CommunicationObject communicationObject, int maxDataSize, byte addressSize, IContext context)
        {
            _connection = connection;
            _context = context;
            CommunicationObject = communicationObject;
            MessageDataSize = maxDataSize;
            MessageAddressSize = addressSize;
            // The buffer is sized for one address prefix plus one full data slice.
            _messageBuffer = new byte[MessageAddressSize + MessageDataSize];
        }

        /// <summary>
        /// Gets the size of the message address.
        /// </summary>
        public byte MessageAddressSize { get; }

        /// <summary>
        /// Gets the communication object.
        /// </summary>
        public CommunicationObject CommunicationObject { get; }

        /// <summary>
        /// Gets the size of the message data.
        /// </summary>
        public int MessageDataSize { get; }
        /// <summary>
        /// Assigned in Write, and used by OnPercentageChanged after every message.
        /// </summary>
        ProgressWatcher progress;

        public void WriteBlock(uint blockAddress, Stream source, int count, byte? controllerAddress)
        {
            if (MessageDataSize < 1)
            {
                throw new InvalidOperationException("MessageDataSize is invalid.");
            }

            // For example, count 10 with MessageDataSize 4 gives three messages.
            var messagesCount = Math.Ceiling((double)count / MessageDataSize);

            for (int i = 0; i < messagesCount; i++)
            {
                // Tracing count 10 and size 4: i=0 gives 4 because 4<10, i=1 gives 4 because 8<10,
                // and i=2 gives 10-8=2.
                var messageDataSize = MessageDataSize * (i + 1) < count ? MessageDataSize : count - MessageDataSize * i;
                // The offsets in that example are the block address, plus 4 and plus 8.
                var messageAddress = (uint)((long)blockAddress + MessageDataSize * i);
                WriteMessage(messageAddress, source, messageDataSize, controllerAddress);

                OnPercentageChanged(messageDataSize);
            }
        }

        public void Write(ProgrammingBlockCollection programmingBlockCollection, byte? controllerAddress)
        {
            progress = new ProgressWatcher(_context, programmingBlockCollection.DataLength);

            foreach (var block in programmingBlockCollection)
            {
                // AddRecord leaves each stream positioned at its end, so it is rewound before
                // reading.
                block.Data.Position = 0;
                WriteBlock(block.Address, block.Data, (int)block.Data.Length, controllerAddress);
            }
        }

        private void WriteMessage(uint messageAddress, Stream data, int count, byte? controllerAddress)
        {
            var buffer = _messageBuffer;
            // Only the leading MessageAddressSize bytes of the four BitConverter bytes are kept;
            // on little-endian hosts these are the low-order bytes.
            Array.Copy(BitConverter.GetBytes(messageAddress), _messageBuffer, (int)MessageAddressSize);
            // A single Read returning fewer bytes than requested is treated as a short stream and
            // throws.
            if (data.Read(_messageBuffer, (int)MessageAddressSize, count) < count)
            {
                throw new ArgumentException("Stream is too short.", nameof(data));
            }

            // A short final slice is copied into an exact-size buffer, so leftover bytes from the
            // previous message are not sent.
            if (count < MessageDataSize)
            {
                buffer = new byte[MessageAddressSize + count];
                Array.Copy(_messageBuffer, buffer, buffer.Length);
            }

            _connection.WriteObject(CommunicationObject, controllerAddress, buffer, _context, null);
        }

        /// <summary>
        /// Container method for progress.
        /// </summary>
        /// <param name="messageDataSize"></param>
        private void OnPercentageChanged(int messageDataSize)
        {
            // Progress callbacks are switched on only around this update and switched off again
            // afterwards.
            _context.Callbacks.IsProgressChangedEnabled = true;
            progress.AddBlock((uint)messageDataSize);
            _context.Callbacks.IsProgressChangedEnabled = false;
        }
    }
}
