/*
 * Base class for a request/response link to controllers, reading and writing communication objects
 * one exchange at a time. The public calls ExecuteCommand, ReadObject and WriteObject reject a
 * null address, take a single lock and hand the exchange to a MessageManager built with this
 * connection. The internal members below build outgoing messages, pass messages through logging to
 * the transport and decide whether a failure is retried. Derived classes supply the transport
 * through Open, CreateMessage, ReadMessage, WriteMessage and HandleTimeoutChange. The timeout in
 * force follows the mode flags set by ToggleAutoDetection, ToggleProgrammingMode and ForceTimeout,
 * and each of these tells the derived class to reapply the timeout.
 */
namespace FenteVo.Communication.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using log4net;
    using Contexts;
    using Cooperation.Logging;
    using GlobalShared;
    using Programming;

    using C = Controller.Common.CommunicationObject;
    using CH = Controller.Common.CommandNumber;

    public abstract class SynchronousConnection
        : IConnection
    {
        private readonly AvailableMemoryForBlockWrite _availableMemoryForBlockWrite;

        /// <summary>
        /// Serializes every exchange on the link. C# locks are re-entrant, so ExecuteCommand can
        /// hold this lock across its nested WriteObject and ReadObject calls, and no other thread
        /// can slip an exchange between its three steps.
        /// </summary>
        private readonly object _readWriteLock = new object();

        private readonly TimeoutSettings _timeoutSettings;

        private bool _isAutoDetecting;

        private bool _isInProgrammingMode;

        /// <summary>
        /// A single traffic logger shared by all instances, separate from the per-connection Log.
        /// </summary>
        private static readonly ILog TrafficLog = LogManager.GetLogger(LoggingUtils.RepositoryName, "Traffic");

        public const byte BasicDataLength = 127;
        protected const byte SomeControllerAddress = 1;
        protected ILog Log { get; }

        public bool IsConnected { get; protected set; }

        /// <summary>
        /// Both limits start at BasicDataLength (127), and derived classes may change them.
        /// Outgoing data above the client-to-server limit is sent as a block write.
        /// </summary>
        public int MaxClientToServerDataLength { get; protected set; } = BasicDataLength;

        public int MaxServerToClientDataLength { get; protected set; } = BasicDataLength;

        /// <summary>
        /// This is zero in the base class, so ProcessCommunicationException never retries unless a
        /// derived class overrides it.
        /// </summary>
        protected virtual byte MaxMessageRepeats => 0;

        public virtual bool CloseConnectionAfterProgramming => false;

        public bool IsArchive => false;


        /// <summary>
        /// A forced value overrides everything. Otherwise auto-detection takes precedence over
        /// programming mode, which takes precedence over normal send/receive.
        /// </summary>
        internal int TimeoutInMs
        {
            get
            {
                if (_forcedTimeout.HasValue)
                {
                    return _forcedTimeout.Value;
                }

                var mode = _isAutoDetecting ? TimeoutMode.AutoDetection
                            : _isInProgrammingMode ? TimeoutMode.Programming
                                : TimeoutMode.SendReceive;
                return _timeoutSettings.GetValueInMs(mode);
            }
        }


        protected SynchronousConnection(TimeoutSettings timeoutSettings, string connectionId)
        {
            _availableMemoryForBlockWrite = new AvailableMemoryForBlockWrite(this);
            _timeoutSettings = timeoutSettings;
            // Each log entry is tagged with connectionId so that entries from different
            // connections can be told apart.
            Log = new LogWithConnectionId(LogManager.GetLogger(typeof(SynchronousConnection)), connectionId);
        }

        public virtual void Close()
        {
            IsConnected = false;
            Log.Info("Connection closed.");
        }


        /// <summary>
        /// Writes the argument, then the command number, both with the optional password prefix. It
        /// then reads the argument object back as a result status, all under one lock.
        /// </summary>
        public void ExecuteCommand(byte? controllerAddress, CH commandNumber, uint argument, IContext context, 
            ushort? password = null)
        {
            CheckAddress(controllerAddress);

            lock (_readWriteLock)
            {
                WriteObject(C.CommandArgument, controllerAddress, System.BitConverter.GetBytes(argument), context, password);
                WriteObject(C.Command, controllerAddress, System.BitConverter.GetBytes((ushort)commandNumber), context, password);

                VerifyCommandExecution(controllerAddress, commandNumber, argument, context);
            }
        }

        private void VerifyCommandExecution(byte? controllerAddress, CH commandNumber, uint argument, IContext context)
        {
            // command result status
            uint resultStatus = System.BitConverter.ToUInt32(ReadObject(C.CommandArgument, controllerAddress, context), 0);
            // Success is a status equal to the argument's high 16 bits plus one; e.g. argument
            // 0x00050003 expects status 6. With a high half of 0 the expected status is 1, which
            // returns here before the switch is reached.
            if ((argument >> 16) + 1 == resultStatus)
            {
                return;
            }

            CommandResultCode commandResultCode;
            // Any other status becomes a ConnectionException: 1 and 2 have their own codes, and
            // every other value is a verification error.
            switch (resultStatus)
            {
                case 1:
                    commandResultCode = CommandResultCode.InvalidArgument;
                    break;
                case 2:
                    commandResultCode = CommandResultCode.NotAccepted;
                    break;
                default:
                    commandResultCode = CommandResultCode.VerificationError;
                    break;
            }

            throw new ConnectionException
            {
                CommandResultCode = commandResultCode,
                CommandNumber = commandNumber
            };
        }

        public byte[] ReadObject(C communicationObject, byte? controllerAddress, IContext context)
        {
            CheckAddress(controllerAddress);

            lock (_readWriteLock)
            {
                // CheckAddress has already rejected null, so controllerAddress.Value below cannot
                // throw.
                if (!IsConnected)
                {
                    throw new ConnectionException(InternalError.NotConnected, communicationObject);
                }

                return new MessageManager(this, communicationObject, controllerAddress.Value, 
                    null, context, false).Communicate();
            }
        }

        public IProgrammingManager GetProgrammingManager(byte? controllerAddress,
            IControllerDescription controllerDescription, IContext context)
        {
            CheckAddress(controllerAddress);
            return new ProgrammingManager(this, controllerAddress, controllerDescription, context);
        }

        /// <summary>
        /// Changing a mode flag changes TimeoutInMs, so the derived transport is told to reapply
        /// it.
        /// </summary>
        public void ToggleAutoDetection(bool enable)
        {
            _isAutoDetecting = enable;
            HandleTimeoutChange();
        }

        public void ToggleProgrammingMode(bool enable)
        {
            _isInProgrammingMode = enable;
            HandleTimeoutChange();
        }


        /// <summary>
        /// Optionally prefixes the data with the two-byte password in host byte order, then sends
        /// it. Only data longer than MaxClientToServerDataLength causes a query of the controller's
        /// free block-write memory, and PrepareMessageToController checks that value.
        /// </summary>
        public void WriteObject(C communicationObject, byte? controllerAddress, byte[] source,
            IContext context, ushort? password = null)
        {
            CheckAddress(controllerAddress);

            if (password.HasValue)
            {
                source = System.BitConverter.GetBytes(password.Value).Concat(source).ToArray();
            }

            lock (_readWriteLock)
            {
                if (!IsConnected)
                {
                    throw new ConnectionException(InternalError.NotConnected, communicationObject);
                }

                ushort? availableMemoryForBlockWrite =
                    source.Length > MaxClientToServerDataLength
                        ? _availableMemoryForBlockWrite.GetValueOfController(controllerAddress.Value, context)
                        : (ushort?)null;

                new MessageManager(this, communicationObject, controllerAddress.Value, source, context, false,
                    availableMemoryForBlockWrite).Communicate();
            }
        }

        private static void CheckAddress(byte? controllerAddress)
        {
            if (!controllerAddress.HasValue)
            {
                throw new System.ArgumentNullException(nameof(controllerAddress), "Null isn't allowed for online connection.");
            }
        }

        /// <summary>
        /// Turns any failure into a ConnectionException: a TimeoutException becomes Timeout and
        /// anything else becomes OtherError. It then allows one more attempt by incrementing
        /// repeatCount, or throws. A retry needs all of these: no auto-detection, repeatCount below
        /// MaxMessageRepeats, a context that allows retries, and an error not classed as
        /// unrecoverable.
        /// </summary>
        protected internal virtual void ProcessCommunicationException(System.Exception exception, 
            ref int repeatCount, IContext context)
        {
            var connectionException = exception as ConnectionException;
            if (!(exception is ConnectionException))
            {
                connectionException = new ConnectionException(
                    exception is System.TimeoutException ? InternalError.Timeout : InternalError.OtherError, exception);
            }

            if (!_isAutoDetecting && repeatCount < MaxMessageRepeats && context.IsMessageRetryAllowed && !IsUnrecoverableError(connectionException))
            {
                Log.Warn("Communication error - will try again", connectionException);
                repeatCount++;
            }
            else
            {
                throw connectionException;
            }
        }

        /// <summary>
        /// Lists the controller and internal errors that end retrying at once. Any other error, or
        /// an exception with neither code set, counts as recoverable.
        /// </summary>
        private static bool IsUnrecoverableError(ConnectionException exception)
        {
            var controllerError = exception.ControllerError;
            if (controllerError.HasValue)
            {
                switch (controllerError.Value)
                {
                    case ControllerError.InvalidPassword:
                    case ControllerError.BadDataFormat:
                    case ControllerError.CrcError:
                    case ControllerError.LackOfMemory:
                    case ControllerError.ControllerIsRunning:
                    case ControllerError.IncorrectPlatformId:
                    case ControllerError.IncorrectVersion:
                    case ControllerError.IncompatibleModuleVersions:
                    case ControllerError.NotEncrypted:
                    case ControllerError.ProtectedByPassword:
                    case ControllerError.AccessDeniedWithoutPassword:
                    case ControllerError.PasswordIsNotSufficient:
                    case ControllerError.PlatformIdNotCorrect:
                    case ControllerError.VersionNotCorrect:
                    case ControllerError.SourceCodeChanged:
                    case ControllerError.SfxElementNotSelected:
                    case ControllerError.NotConfigured:
                    case ControllerError.OutOfRange:
                    case ControllerError.CompileError:
                        return true;
                }
            }

            var internalError = exception.InternalError;
            if (internalError.HasValue)
            {
                switch (internalError.Value)
                {
                    case InternalError.ReconnectNotAllowed:
                    case InternalError.UnexpectedMessageLength:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the next outgoing message of an exchange. Data longer than
        /// MaxClientToServerDataLength goes out as a block write only if it fits
        /// availableMemoryForBlockWrite. When that value is null, the lifted comparison is false
        /// and ClientToServerDataTooLong is thrown.
        /// </summary>
        internal Message PrepareMessageToController(C communicationObject,
                byte controllerAddress, byte[] clientToServerData, Message lastClientToServerMessage,
                ushort? availableMemoryForBlockWrite, ProgressWatcher blockOperationProgress)
        {
            var parameters = new Message.Parameters
            {
                MessageType = Message.Type.ClientToServer,
                ControllerAddress = controllerAddress,
                CommunicationObject = communicationObject,
            };

            void PrepareParametersForBlockWriteMessage()
            {
                // Each slice is one byte shorter than the limit. With a limit of 127 and 300 bytes
                // remaining, the slice has 126 bytes and is not the last. With 48 remaining it has
                // 48 bytes and IsLastBlock is true.
                int dataLength = MaxClientToServerDataLength - 1;
                var data = new byte[System.Math.Min(dataLength, blockOperationProgress.RemainingDataLength)];
                System.Array.Copy(clientToServerData, blockOperationProgress.ProcessedDataLength, data, 0, data.Length);

                parameters.MessageOperation = Message.Operation.SendToBlock;
                parameters.Data = data;
                parameters.BlockIndex = Message.ModuloBlockIndex(
                    blockOperationProgress.ProcessedBlock);
                parameters.IsLastBlock = blockOperationProgress.RemainingDataLength <= dataLength;
            }

            void PrepareParametersForNormalMessage()
            {
                // Non-empty data is a normal write. With null or empty data, the first message of
                // an exchange uses Start and any later one uses GetFromBlock.
                parameters.MessageOperation = clientToServerData != null && clientToServerData.Any()
                        ? Message.Operation.Normal
                        : lastClientToServerMessage == null
                            ? Message.Operation.Start
                            : Message.Operation.GetFromBlock;
                parameters.Data = clientToServerData;
            }

            if (clientToServerData?.Length > MaxClientToServerDataLength)
            {
                if (clientToServerData.Length <= availableMemoryForBlockWrite)
                {
                    PrepareParametersForBlockWriteMessage();
                }
                else
                {
                    throw new ConnectionException(InternalError.ClientToServerDataTooLong);
                }
            }
            else
            {
                PrepareParametersForNormalMessage();
            }

            return CreateMessage(parameters);
        }

        protected abstract void HandleTimeoutChange();

        protected abstract Message CreateMessage(Message.Parameters parameters);

        /// <summary>
        /// Runs the EnsureConnectionIsActive hook, then reads through the derived ReadMessage. The
        /// message goes to the connection log and, prefixed with '&lt;', to the shared traffic log.
        /// </summary>
        protected internal virtual Message ReadMessageFromController(IContext context)
        {
            EnsureConnectionIsActive(context);

            var message = ReadMessage();

            Log.Debug(System.String.Format("Read message from controller (CO = {0}) - {1}",
                message.CommunicationObject, message));

            TrafficLog.Debug(System.String.Format("<{0}", message));

            return message;
        }

        protected abstract Message ReadMessage();

        /// <summary>
        /// Logging with the '&gt;' prefix happens before the derived WriteMessage, so a write that
        /// then fails still appears in the traffic log.
        /// </summary>
        protected internal virtual void WriteMessageToController(Message message, IContext context)
        {
            EnsureConnectionIsActive(context);

            Log.Debug(System.String.Format(
                "Write message to controller (CO = {0}) - {1}", message.CommunicationObject, message));

            TrafficLog.Debug(System.String.Format(">{0}", message));

            WriteMessage(message);
        }

        protected abstract void WriteMessage(Message message);


        public event System.EventHandler<AccessCodesRequiredEventArgs> AccessCodesRequired;

        /// <summary>
        /// Raises AccessCodesRequired with an empty dictionary for handlers to fill. With no
        /// subscribers, the empty dictionary is returned.
        /// </summary>
        protected Dictionary<byte, string> GetAccessCodes()
        {
            var codes = new Dictionary<byte, string>();
            AccessCodesRequired?.Invoke(this, new AccessCodesRequiredEventArgs(codes));
            return codes;
        }


        public event System.EventHandler ReenterPasswordRequired;

        internal void ReenterPassword()
        {
            ReenterPasswordRequired?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Hook for derived classes, run before every message read or write; the base version does
        /// nothing.
        /// </summary>
        protected virtual void EnsureConnectionIsActive(IContext context)
        {
            // nothing
        }

        private int? _forcedTimeout;
        /// <summary>
        /// Null clears the override and returns to the mode-based timeout. The derived class is
        /// only notified when the value actually changes.
        /// </summary>
        internal void ForceTimeout(int? value)
        {
            if (_forcedTimeout != value)
            {
                _forcedTimeout = value;
                HandleTimeoutChange();
            }
        }


        protected void LogConnectionOpened()
        {
            Log.Info("Connection opened.");
        }

        public abstract void Open(IContext context);
    }
}
