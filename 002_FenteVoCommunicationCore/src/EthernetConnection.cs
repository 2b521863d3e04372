/*
 * Runs a synchronous controller connection over TCP: each outgoing message is encrypted by the
 * current cipher, and each incoming one is decrypted and then parsed as an EthernetMessage. Open
 * connects the socket, then Initialize reads the module version word to choose Blowfish or AES;
 * for AES it also exchanges public keys. WriteAccessCode then authenticates a controller address
 * and, the first time, reads the server's maximum data lengths. A timer, re-armed after each run,
 * checks the socket and, if it has died, reopens it and replays the stored access codes while
 * holding _reconnectLock. Reads and writes only try that lock, so they fail as not connected
 * rather than wait, and a controller timeout waits on _reconnectEvent for a reconnect.
 */
namespace FenteVo.Communication.Core
{
    using System;
    using System.Linq;
    using System.Net.Sockets;
    using System.Threading;
    using Ciphering;
    using Contexts;
    using Controller.Common;
    using Cooperation;
    using GlobalShared;

    public class EthernetConnection : SynchronousConnection
    {
        public static readonly TimeoutSettings DefaultTimeouts = new TimeoutSettings(new()
            {
                {TimeoutMode.Standard, TimeSpan.FromMinutes(2)},
                {TimeoutMode.Programming, TimeSpan.FromMinutes(4)},
                {TimeoutMode.AutoDetect, TimeSpan.FromSeconds(10)}
            }
        );
        
        /// <summary>
        /// Due time used each time the reconnect timer is armed, so checks run about three seconds
        /// after the previous check finished.
        /// </summary>
        private const int ReconnectTimerPeriodInMs = 3000;
        /// <summary>
        /// A value of -1 for a System.Threading.Timer due time or period disables it, so the timer
        /// never repeats by itself and must be re-armed.
        /// </summary>
        private const int NeverPeriod = -1;
        private const int DefaultMaxClientToServerDataLength = 499;
        /// <summary>
        /// Used when the server reports length format 0, or format 1 with a client-to-server value
        /// of 1024.
        /// </summary>
        private const int DefaultMaxClientToServerDataLengthLegacy = 255;
        private const int DefaultMaxServerToClientDataLength = 2000;
        /// <summary>
        /// Post-increment on a byte wraps from 255 back to 0 in the default unchecked context.
        /// </summary>
        private byte _nextMessageIdentifier;

        /// <summary>
        /// ClosePrivate resets this to NoCipher, so every freshly opened socket talks unencrypted
        /// until Initialize picks a cipher.
        /// </summary>
        private ICipher _cipher = new NoCipher();

        private readonly TcpClientWrapper _tcpClientWrapper;

        /// <summary>
        /// Reset when the socket closes and Set after a successful reconnect; as an AutoResetEvent
        /// it releases one waiting thread per Set.
        /// </summary>
        private readonly AutoResetEvent _reconnectEvent = new AutoResetEvent(false);
        /// <summary>
        /// Serializes Close, the timer callback, ReconnectIfNeeded and PauseReconnectingAndSync, so
        /// a close can't interleave with a timer-driven reconnect.
        /// </summary>
        private readonly object _isConnectedLock = new();
        /// <summary>
        /// Held for the whole reconnect; reads and writes only TryEnter it, so they refuse to run
        /// while a reconnect is in progress.
        /// </summary>
        private readonly object _reconnectLock = new();
        private readonly object _reconnectTimerInitLock = new();
        
        /// <summary>
        /// Set after the first attempt, even a failed one; nothing here clears it, so later
        /// reconnects keep the lengths found first.
        /// </summary>
        private bool _isMaxMessageDataLengthKnown;
        private Timer _reconnectTimer;
        private bool _reconnectingPaused;

        /// <summary>
        /// Lengths start at the defaults until ReadMaxDataLengths gets values from the server.
        /// </summary>
        public EthernetConnection(string hostname, int port, TimeoutSettings timeoutSettings) : base(timeoutSettings, ToString(hostname, port))
        {
            _tcpClientWrapper = new TcpClientWrapper(hostname, port);
            MaxClientToServerDataLength = DefaultMaxClientToServerDataLength;
            MaxServerToClientDataLength = DefaultMaxServerToClientDataLength;
        }
        
        /// <summary>
        /// Disposing and nulling the timer means a later Open creates a new one.
        /// </summary>
        public override void Close()
        {
            lock (_isConnectedLock)
            {
                ClosePrivate();
                _reconnectTimer?.Dispose();
                _reconnectTimer = null;
                base.Close();
            }
        }

        /// <summary>
        /// Closes only the socket and cipher, leaving the timer running; the reconnect path uses
        /// this so it can keep retrying.
        /// </summary>
        private void ClosePrivate()
        {
            if (_tcpClientWrapper.Client != null)
            {
                _tcpClientWrapper.Close();
                _reconnectEvent.Reset();
            }

            _cipher = new NoCipher();
        }

        /// <summary>
        /// Creating the timer here ties reconnect checks to the first successful or attempted Open;
        /// the lock stops two concurrent Opens from each creating one.
        /// </summary>
        public override void Open(IContext context)
        {
            try
            {
                lock (_reconnectTimerInitLock)
                {
                    _reconnectTimer ??= ThreadingTimerUtils.CreateStatelessTimer(OnReconnectTimer, ReconnectTimerPeriodInMs, NeverPeriod);
                }
                _tcpClientWrapper.Open();
                ToggleAutoDetection(false);
                IsConnected = true;
                Initialize(context);
                
                LogConnectionOpened();
            }
            catch (ConnectionException)
            {
                // ConnectionExceptions from the wrapper or from Initialize pass through unchanged
                // instead of being wrapped again.
                throw;
            }
            catch (Exception exception)
            {
                // For example, a SocketException with native code 10060 becomes a TimeoutException
                // and is reported as CommunicationTimeout; anything else is reported as
                // ConnectionError.
                var internalException = TransformException(exception);
                throw new ConnectionException(internalException is TimeoutException ? InternalError.CommunicationTimeout : InternalError.ConnectionError, internalException);
            }
        }

        protected virtual void Initialize(IContext context)
        {
            var method = GetCipheringMethod(context);
            switch (method)
            {
                case CipheringMethod.Blowfish:
                    _cipher = new BlowfishCipher();
                    break;
                
                case CipheringMethod.Aes:
                    // Set first so that reading and writing the public keys in
                    // DiffieHellmanKeyExchange pass through this cipher rather than the previous
                    // one.
                    _cipher = new NoCipherAligned(16);
                    _cipher = DiffieHellmanKeyExchange(context);
                    break;
                
                default:
                    // GetCipheringMethod yields only Aes or Blowfish, so this guards any other
                    // enum value.
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        protected override Message CreateMessage(Message.Parameters parameters)
        {
            return new EthernetMessage(parameters, _nextMessageIdentifier++);
        }

        protected internal override void ProcessCommunicationException(Exception exception, ref int repeatCount, IContext context)
        {

            // On a controller timeout, the socket is closed, which lets the timer's liveness check
            // trigger a reconnect, and this thread waits up to TimeoutInMs for that reconnect's
            // signal.
            if (exception is ConnectionException {ControllerError: ControllerError.Timeout})
            {
                ClosePrivate();
                if (!_reconnectEvent.WaitOne(TimeoutInMs))
                {
                    throw new ConnectionException(InternalError.NotConnected);
                }
            }

            // The exception is normalized so that a socket timeout reaches the base retry logic as
            // a TimeoutException; the base then decides, using repeatCount, whether to repeat.
            base.ProcessCommunicationException(TransformException(exception), ref repeatCount, context);
        }

        private static Exception TransformException(Exception exception)
        {
            // Only the exception itself and its direct inner exception are checked; deeper nesting
            // is returned unchanged.
            var socketException = exception as SocketException ?? exception.InnerException as SocketException;
            if (socketException != null)
            {
                var nativeErrorCode = socketException.NativeErrorCode;
                if (nativeErrorCode == 10060)
                {
                    return new TimeoutException("Timeout", socketException);
                }
            }

            return exception;
        }

        /// <summary>
        /// Reads ciphering method, version of module.
        /// </summary>

        private CipheringMethod GetCipheringMethod(IContext context)
        {
            // Any failure here closes the connection before rethrowing, so Open never leaves a
            // half-initialized socket behind.
            try
            {
                // The module answers its version to a read of object 0 (a null object has no number to frame).
                var response = new MessageManager(this, 0, (byte) 1, null, context).Communicate();
                // On a little-endian machine, response bytes 0x05 0x80 form 0x8005, giving version
                // 5 and, since the top bit is set, AES; 0x05 0x00 gives version 5 and Blowfish.
                var version = (ushort) ((BitConverter.ToUInt16(response, 0)) & 0x7FFF);
                var methodBits = BitConverter.ToUInt16(response, 0) & 0x8000;
                var cipheringMethod = methodBits > 0 ? CipheringMethod.Aes : CipheringMethod.Blowfish;
               
                Log.Info($"Version of Ethernet module read({version}), ciphering method ({cipheringMethod}).");
                
                return cipheringMethod;
            }
            catch
            {
                // Monitor.IsEntered is true only on the reconnect thread, which holds
                // _reconnectLock; there only the socket closes so the timer survives to retry,
                // while other callers get a full Close.
                if (Monitor.IsEntered(_reconnectLock))
                {
                    ClosePrivate();
                }
                else
                {
                    Close();
                }
                throw;
            }
        }

        private ICipher DiffieHellmanKeyExchange(IContext context)
        {
            // The server's public key is read from address 1 first and the client's own key is
            // sent back, so the returned AesCipher becomes _cipher only after both messages have
            // gone out.
            var client = new AesCipher(ReadObject(CommunicationObject.EcdhPublicKey, 1, context));
            WriteObject(CommunicationObject.EcdhPublicKey, 1, client.PublicKey, context);
            return client;
        }

        /// <summary>
        /// Reads maximum data lengths supported by server
        /// </summary>

        private void ReadMaxDataLengths(IContext context)
        {
            // Only the first call after construction queries the server; later calls return at
            // once.
            if (_isMaxMessageDataLengthKnown)
            {
                return;
            }

            try
            {
                // Reset first so that a failed read below leaves the defaults in place.
                MaxClientToServerDataLength = DefaultMaxClientToServerDataLength;
                MaxServerToClientDataLength = DefaultMaxServerToClientDataLength;

                var lengths = ReadObject(CommunicationObject.MaxMessageDataLengths, 1, context);

                // The first byte selects the layout; with any other value, the defaults just set
                // stay. For format 1, bytes 1 D0 07 00 04 give server-to-client 2000 and
                // client-to-server 1024, which is replaced by 255.
                switch (lengths[0])
                {
                    case 0:
                        MaxClientToServerDataLength = DefaultMaxClientToServerDataLengthLegacy;
                        break;

                    case 1:
                        MaxClientToServerDataLength = GetMaxClientToServerDataLengthFormat1(lengths);
                        MaxServerToClientDataLength = BitConverter.ToUInt16(lengths, 1);
                        break;

                    case 2:
                        MaxClientToServerDataLength = BitConverter.ToUInt16(lengths, 3); // Ethernet Remote Function
                        MaxServerToClientDataLength = BitConverter.ToUInt16(lengths, 1); // Ethernet Remote Function
                        BitConverter.ToUInt16(lengths, 5); // SMS Gateway function
                        break;
                }
            }
            catch (Exception exception)
            {
                // Failure is only logged; the flag is still set below, so the read is not retried.
                Log.Info("ReadMaxDataLengths failed.", exception);
            }
            
            Log.Info($"MaxDataLengths of Ethernet module read(ServerToClient = {MaxServerToClientDataLength}, ClientToServer = {MaxClientToServerDataLength}).");

            _isMaxMessageDataLengthKnown = true;
        }

        private static ushort GetMaxClientToServerDataLengthFormat1(byte[] lengths)
        {
            var value = BitConverter.ToUInt16(lengths, 3);
            // For example, 1024 maps to 255, while 499 is returned unchanged.
            return value == 1024 ? (ushort) DefaultMaxClientToServerDataLengthLegacy : value;
        }

        /// <summary>
        /// With AES, the session secret is derived from the access code before the hash exchange,
        /// so the exchange already runs under the derived key; other ciphers skip that step.
        /// </summary>
        public void WriteAccessCode(byte controllerAddress, string accessCode, IContext context)
        {
            try
            {
                (_cipher as AesCipher)?.DeriveSecret(accessCode);
                
                var passwordHashInitial = ReadObject(CommunicationObject.VerifyAccessHash, controllerAddress, context);
                // The hash sent back is derived from the server's initial value and the access
                // code, so the code itself is not written in this path.
                var verifyAccessHash = Security.GetHashedCredentials(passwordHashInitial, accessCode);
                WriteObject(CommunicationObject.VerifyAccessHash, controllerAddress, verifyAccessHash, context);
            }
            catch (ConnectionException exception)
            {
                // Older version of module or gateway connected to module with old version of ethernet module.
                if(exception.ControllerError == ControllerError.ReadingOfUnknownObject || exception.ControllerError == ControllerError.UnknownCommunicationAddress)
                {
                    var data = accessCode.ToByteArray(16);
                
                    // I will assume defined number of characters. Internal structure in controller has size of 16 bytes.
                    WriteObject(CommunicationObject.VerifyAccess, controllerAddress, data, context);
                }
                else
                {
                    // Other controller errors propagate, and the maximum lengths are then not
                    // read.
                    throw;
                }
            }
            
            // Reading of maximum message data lengths supported by server
            ReadMaxDataLengths(context);
        }

        protected override Message ReadMessage()
        {
            // The 8-byte header carries the data length that EthernetMessage.GetDataLength
            // extracts to size the rest of the read.
            var fixedPartBytes = ReadMessageBytes(8, EthernetMessage.GetDataLength);

            var bytes = _cipher.DecryptMessage(fixedPartBytes);
            // Drops any bytes that decryption returns beyond the 8 header bytes plus the data
            // length.
            bytes = bytes.Take(EthernetMessage.GetDataLength(bytes) + 8).ToArray();

            return EthernetMessage.Load(bytes);
        }

        /// <summary>
        /// Reads fixed part of the message followed by remaining part if exists
        /// </summary>
        protected byte[] ReadMessageBytes(int fixedPartLength, Func<byte[], int> remainingPartLengthProvider)
        {
            // The cipher decides how many encrypted bytes cover the fixed part, and then how many
            // more to read using the length provider.
            var fixedPartBytes = _tcpClientWrapper.ReadBytesFromStream(_cipher.GetLengthOfFixedPartOfEncryptedMessage(fixedPartLength));

            var remainingPartLength = _cipher.GetLengthOfRemainingPartOfEncryptedMessage(fixedPartBytes, remainingPartLengthProvider);
            if (remainingPartLength > 0)
            {
                return fixedPartBytes.Concat(_tcpClientWrapper.ReadBytesFromStream(remainingPartLength)).ToArray();
            }

            return fixedPartBytes;
        }

        protected internal override Message ReadMessageFromController(IContext context)
        {
            // TryEnter returns at once; because monitors are reentrant, the reconnect thread that
            // already holds the lock still gets through for its own Open and access-code traffic.
            if (!Monitor.TryEnter(_reconnectLock))
            {
                throw new ConnectionException(InternalError.NotConnected);
            }

            try
            {
                return base.ReadMessageFromController(context);
            }
            finally
            {
                Monitor.Exit(_reconnectLock);
            }
        }

        protected internal override void WriteMessageToController(Message message, IContext context)
        {
            if (!Monitor.TryEnter(_reconnectLock))
            {
                throw new ConnectionException(InternalError.NotConnected);
            }

            try
            {
                // We want to clear input buffer every time before message is sent (but just to be sure even if it should not be necessary).
                try
                {
                    // A failure to clear is only logged, so the send still goes ahead.
                    if (_tcpClientWrapper.ClearBuffer())
                    {
                        Log.Info("Read buffer cleared.");
                    }
                }
                catch(Exception exception)
                {
                    Log.Warn("Clear read buffer failed.", exception);
                }
                
                base.WriteMessageToController(message, context);
            }
            finally
            {
                Monitor.Exit(_reconnectLock);
            }
        }

        protected override void WriteMessage(Message message)
        {
            // The whole serialized message is encrypted as one block before it is written to the
            // socket.
            var bytes = _cipher.EncryptMessage(message.Save());
            _tcpClientWrapper.WriteBytesToStream(bytes);
        }

        private void OnReconnectTimer()
        {
            ThreadUtils.SetCurrentThreadName("Reconnect");
            lock (_isConnectedLock)
            {
                // While paused, the callback returns without re-arming, so the timer stays stopped
                // until ContinueReconnecting.
                if (_reconnectingPaused)
                {
                    return;
                }
                ReconnectIfNeeded();
                // Re-arms the timer for the next check whether or not a reconnect happened or
                // failed.
                ContinueReconnecting();
            }
        }

        internal bool ReconnectIfNeeded(bool forceReconnect = false)
        {
            try
            {
                lock (_isConnectedLock)
                {
                    // forceReconnect skips the liveness test; otherwise only a connection marked
                    // connected whose socket is no longer alive is reopened.
                    if (forceReconnect || (IsConnected && !_tcpClientWrapper.IsAlive()))
                    {
                        lock (_reconnectLock)
                        {
                            // ClosePrivate instead of Close keeps the timer alive across the
                            // reopen.
                            ClosePrivate();
                            var context = new EmptyContext();
                            Open(context);
                            Log.Info("Connection reopened.");

                            // Each stored address and access code is written again, because the
                            // new socket starts unauthenticated.
                            foreach (var accessCode in GetAccessCodes())
                            {
                                WriteAccessCode(accessCode.Key, accessCode.Value, context);
                            }
                        }

                        // Set once the lock is released, or the woken request finds it still held and fails as not connected.
                        _reconnectEvent.Set();
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and reported as false; the timer callback re-arms
                // afterwards, so the next check tries again.
                Log.Warn("Reconnect failed – will try again.", exception);
            }

            return false;
        }

        /// <summary>
        /// This is used to force reconnecting instantly. It will be performed as soon as the program goes idle, i.e. not writing or reading. Locks the timer and holds it locked until continued.
        /// </summary>
        internal void PauseReconnectingAndSync()
        {
            // Taking the lock makes this wait for a running timer callback before the flag is set.
            lock (_isConnectedLock)
            {
                _reconnectingPaused = true;
            }
            // Stops any pending timer run; a callback already running sees the flag and returns.
            _reconnectTimer?.Change(NeverPeriod, NeverPeriod);
        }
        
        /// <summary>
        /// Opens the reconnecting timer after forced reconnection.
        /// </summary>
        internal void ContinueReconnecting()
        {
            // The flag is cleared outside the lock, and the timer is re-armed to fire once after
            // the usual delay.
            _reconnectingPaused = false;
            _reconnectTimer?.Change(ReconnectTimerPeriodInMs, NeverPeriod);
        }
        
        protected override void EnsureConnectionIsActive(IContext context)
        {
            // Checks only that a socket object exists, not that it is still alive; liveness is
            // left to the reconnect timer.
            if (_tcpClientWrapper.Client == null)
            {
                throw new ConnectionException(InternalError.NotConnected);
            }
        }

        protected override void HandleTimeoutChange()
        {
            // Keeps the socket's timeout in line with the current timeout mode.
            _tcpClientWrapper.SetTimeout(TimeoutInMs);
        }

        protected override byte MaxMessageRepeats => 3;

        public override string ToString() => ToString(_tcpClientWrapper.Hostname, _tcpClientWrapper.Port);

        /// <summary>
        /// For example, hostname plc1 and port 5000 give "TCP connection(plc1:5000)".
        /// </summary>
        private static string ToString(string hostname, int port) => $"TCP connection({hostname}:{port})";
    }
}
