/*
 * Runs one request/response exchange with a controller over a SynchronousConnection and collects
 * the bytes the controller returns. Communicate writes the current request, reads the answer and
 * lets Parse choose the next request, looping until Parse returns null. Block transfers in either
 * direction advance through the shared ProgressWatcher, which the connection also receives
 * whenever it builds a request. Failures go to the connection's exception handler. A failure
 * during a block transfer restarts the whole transfer from the beginning and discards the data
 * collected so far.
 */
using System;
using System.Collections.Generic;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.Core
{
    internal class MessageManager
    {
        private readonly SynchronousConnection _connection;
        private readonly CommunicationObject _communicationObject;
        private readonly byte _controllerAddress;
        private readonly IContext _context;
        private readonly bool _onlyRead;
        /// <summary>
        /// Outgoing payload; it is handed in full to the connection for each request that is built
        /// from it.
        /// </summary>
        private readonly byte[] _clientToServerData;
        /// <summary>
        /// Accumulates the data of every answer across blocks; this is the result of Communicate.
        /// </summary>
        private readonly List<byte> _serverToClientData = new List<byte>();
        private readonly ushort? _availableMemoryForBlockWrite;
        private readonly ProgressWatcher _blockOperationProgress;

        public MessageManager(SynchronousConnection connection, CommunicationObject communicationObject, byte controllerAddress, byte[] clientToServerData, IContext context, bool onlyRead = false, ushort? availableMemoryForBlockWrite = null)
        {
            _connection = connection; 
            _communicationObject = communicationObject;
            _controllerAddress = controllerAddress;
            _clientToServerData = clientToServerData;   
            _context = context;
            _onlyRead = onlyRead;
            _availableMemoryForBlockWrite = availableMemoryForBlockWrite;

            // Progress is sized by the outgoing payload; null data gives a size of 0.
            uint dataSize = (uint) (_clientToServerData?.Length ?? 0);
            _blockOperationProgress = new ProgressWatcher(context, dataSize);
        }

        public byte[] Communicate()
        {
            int attempts = 0;

            // Clearing first lets the same manager run Communicate again from a fresh count.
            _blockOperationProgress.Clear();

            // In read-only mode nothing is written before the first read; the loop just waits for
            // the controller's message.
            Message clientToServer = !_onlyRead ? PrepareMessageToController(_clientToServerData) : null;
            while (true)
            {
                try
                {
                    if (clientToServer != null)
                    {
                        /* this cycle is for Block operation in the situation of 
                          sent corrupted data or missing/wrong request;
                          not controller error obtained from controller (different exception) 
                          and controller is expecting new last block data operation (normally) */
                        _connection.WriteMessageToController(clientToServer, _context);
                    }
                    var serverToClient = _connection.ReadMessageFromController(_context);
                    // Parse returns the next request to write, or null when the exchange is
                    // complete.
                    clientToServer = Parse(clientToServer, serverToClient);

                    if (clientToServer == null)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    // Besides the normal break, the loop is left only by an exception escaping
                    // this handler. attempts persists across iterations so the handler can count
                    // retries.
                    _connection.ProcessCommunicationException(ex, ref attempts, _context);

                    // restart Block operation
                    bool isBlockOperation = clientToServer?.MessageOperation == Message.Operation.SendToBlock || clientToServer?.MessageOperation == Message.Operation.Next;
                    // A non-block request is kept and written again on the next pass; in read-only
                    // mode it stays null, so only the read is repeated.
                    if (isBlockOperation)
                    {
                        /* this cycle is for other standard operation, 
                          but when already sent to controller were Block operations */

                        _blockOperationProgress.Clear();
                        _serverToClientData.Clear();
                        clientToServer = PrepareMessageToController(_clientToServerData);
                    }
                }
            }
            return _serverToClientData.ToArray();
        }

        private Message PrepareMessageToController(byte[] clientToServerData, Message lastClientToServerMessage = null)
        {
            return _connection.PrepareMessageToController(_communicationObject, _controllerAddress, clientToServerData, lastClientToServerMessage, _availableMemoryForBlockWrite, _blockOperationProgress);
        }

        private Message Parse(Message clientToServer, Message serverToClient)
        {
            // Both checks are skipped when either side is null, as in read-only mode where no
            // request exists.
            if (!CheckCommunicationObjects(clientToServer, serverToClient))
                throw new ConnectionException(InternalError.DifferentCommunicationObjects);

            // The as casts yield null for HID and RS232 frames, so identifiers are compared only
            // between Ethernet-derived messages, AirgateMessage included.
            if (!CheckIdentifiers(clientToServer as EthernetMessage, serverToClient as EthernetMessage))
                throw new ConnectionException(InternalError.DifferentIdentifiers);

            Message toSendToController = null;
            switch (serverToClient.MessageOperation)
            {
                case Message.Operation.SendTo:
                    // A single-frame answer completes the exchange, because toSendToController
                    // stays null.
                    _serverToClientData.AddRange(serverToClient.Data);
                    break;
                case Message.Operation.SendToBlock:
                    uint? blockIndex = serverToClient.BlockIndex;
                    // The expected index is the received-block count reduced mod 128, checked
                    // before AddBlock counts this block; a count of 130 expects index 2.
                    uint blockIndexModuloOne = Message.ModuloBlockIndex(_blockOperationProgress.ProcessedBlock);
                    if (blockIndex != blockIndexModuloOne)
                        throw new InvalidOperationException("Unexpected block index.");

                    _serverToClientData.AddRange(serverToClient.Data);
                    bool? isLastBlock = serverToClient.IsLastBlock;
                    if (isLastBlock == false)
                    {
                        // send only "Next" operation, not requested data
                        // implemented as using of Acknowledgment operation type
                        toSendToController = PrepareMessageToController(null, clientToServer);
                    }

                    // After the last block nothing more is prepared, so the null return ends
                    // Communicate with the joined data.
                    _blockOperationProgress.AddBlock((uint)serverToClient.Data.Length);
                    break;

                case Message.Operation.Acknowledgment:
                    // Also reached for answers valued Next, since Acknowledgment and Next share
                    // value 3. Only acknowledgments of sent blocks can produce a follow-up; for
                    // any other request the exchange ends with whatever data was collected.
                    if (clientToServer.MessageOperation == Message.Operation.SendToBlock)
                    {
                        // after "last block" or "error response" set 
                        // or "incorrect data crc"(with next request)
                        // reset block counter

                        _blockOperationProgress.AddBlock((uint)clientToServer.Data.Length);
                        bool? isLastSentBlock = clientToServer.IsLastBlock;
                        if (isLastSentBlock == false)
                        {
                            // The full payload goes back to the connection together with
                            // _blockOperationProgress, which AddBlock has just advanced.
                            toSendToController = PrepareMessageToController(_clientToServerData);
                        }
                    }
                    break;
                case Message.Operation.Error:
                    // The first four data bytes carry the controller error code. Fewer than four
                    // make BitConverter throw an ArgumentException instead, and either exception
                    // reaches Communicate's catch.
                    throw new ConnectionException((ControllerError)BitConverter.ToUInt32(serverToClient.Data, 0), serverToClient.CommunicationObject);
                default:
                    // Covers SendMe and Repeat answers.
                    throw new InvalidOperationException($"Invalid answer {serverToClient.MessageOperation} for request {clientToServer.MessageOperation}");
            }
            return toSendToController;
        }

        private static bool CheckIdentifiers(EthernetMessage clientToServer, EthernetMessage serverToClient)
        {
            return clientToServer == null || serverToClient == null || clientToServer.Identifier == serverToClient.Identifier;
        }

        private static bool CheckCommunicationObjects(Message clientToServer, Message serverToClient)
        {
            return clientToServer == null || serverToClient == null || clientToServer.CommunicationObject == serverToClient.CommunicationObject;
        }
    }
}
