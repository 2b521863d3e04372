/*
 * Synchronous connection over a serial port that can find the controller's baud rate by trial. The
 * nested BaudRateDetection supplies the port speed: a fixed rate if one was given, otherwise it
 * walks from 115200 down to 9600, retrying each rate after communication errors before stepping
 * down. The first successfully read message stores the current rate and turns auto-detection off.
 * Reads assemble a message byte by byte until its full length has arrived, and writes first
 * discard both port buffers so leftovers from an earlier exchange are not mixed in.
 */
using System.IO.Ports;

namespace FenteVo.Communication.Core
{
    using System;
    using System.Collections.Generic;
    using log4net;
    using Contexts;
    using Cooperation.IO;
    

    public class RS232Connection : SynchronousConnection
    {
        public static readonly TimeoutSettings DefaultTimeouts = new TimeoutSettings(new()
            {
                {TimeoutMode.Standard, TimeSpan.FromSeconds(5)},
                {TimeoutMode.Programming, TimeSpan.FromMinutes(1)},
                {TimeoutMode.AutoDetect, TimeSpan.FromSeconds(1)}
            }
        );
        
        private readonly BaudRateDetection _baudRateDetection;
        private readonly string _portName;

        /// <summary>
        /// Created by Open; Close, reads, writes, timeout changes and the activity check all use
        /// it.
        /// </summary>
        private SerialPort _serialPort;

        public RS232Connection(string portName, TimeoutSettings timeoutSettings, int? fixedBaudRate = null) : base(timeoutSettings, ToString(portName))
        {
            _portName = portName;
            _baudRateDetection = new BaudRateDetection(Log);
            _baudRateDetection.Reset();
            _baudRateDetection.FixedBaudRate = fixedBaudRate;
        }

        public override void Close()
        {
            base.Close();
            _serialPort.SafeClose();
        }

        public override void Open(IContext context)
        {
            // Reading BaudRate here advances the detection index when no rate is fixed or stored,
            // so the first Open uses 115200 and each further Open before a rate is stored moves
            // one step down the list.
            _serialPort = new SerialPort(_portName, _baudRateDetection.BaudRate, Parity.None, 8, StopBits.One);
            ToggleAutoDetection(_baudRateDetection.CanAutoDetect);
            _serialPort.Open();
            IsConnected = true;
            LogConnectionOpened();
        }

        protected override Message CreateMessage(Message.Parameters parameters)
        {
            return new RS232Message(parameters);
        }

        /// <summary>
        /// While detection is still running, the error is absorbed and the exchange retried at the
        /// same or the next rate, leaving repeatCount untouched; once detection has finished, a
        /// rate is fixed or the retries at the current rate are used up, the base handling runs.
        /// </summary>
        protected internal override void ProcessCommunicationException(Exception exception, ref int repeatCount, IContext context) 
        {
            if (_baudRateDetection.TryNextBaudRate(_serialPort))
                return;
            base.ProcessCommunicationException(exception, ref repeatCount, context);
        }

        protected internal override Message ReadMessageFromController(IContext context)
        {
            // Reaching the next lines means a message was read at the current rate, so that rate
            // is kept for later opens.
            var message = base.ReadMessageFromController(context);
            _baudRateDetection.StoreDetectedBaudRate();
            ToggleAutoDetection(false);
            return message;
        }

        protected override Message ReadMessage()
        {
            const int fixedPartLength = 7;

            // ReadByte returns -1 at end of stream, which is raised as a connection error. The
            // stop condition is re-evaluated after every byte: 7 fixed bytes plus the data length
            // reported for the bytes so far, so a data length of 3 ends the loop after 10 bytes.
            var response = new List<byte>();
            do
            {
                
                var data = _serialPort.ReadByte();
                if (data == -1)
                {
                    throw new ConnectionException(InternalError.ConnectionError);
                }
                response.Add((byte) data);
            }
            while (response.Count < fixedPartLength + RS232Message.GetDataLength(response.ToArray()));
            
            return RS232Message.Load(response.ToArray());
        }

        protected internal override void WriteMessageToController(Message message, IContext context)
        {
            // Runs before the buffers are discarded so a closed port is reopened first.
            EnsureConnectionIsActive(context);
            
            // This will solve problem when previous message (e.g. ErrorMessage) was not received by FenteVo.Communication.Core until the new message was send.
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();
            
            base.WriteMessageToController(message, context);
        }

        protected override void WriteMessage(Message message)
        {
            var bytes = message.Save();
            _serialPort.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// A closed port is reopened, which rereads BaudRate and may advance the detection index.
        /// </summary>
        protected override void EnsureConnectionIsActive(IContext context)
        {
            if (!_serialPort.IsOpen)
            {
                Open(context);
            }

            base.EnsureConnectionIsActive(context);
        }

        protected override void HandleTimeoutChange()
        {
            // Both port timeouts follow the current timeout mode.
            _serialPort.ReadTimeout = TimeoutInMs;
            _serialPort.WriteTimeout = TimeoutInMs;
        }

        protected override byte MaxMessageRepeats => 3;

        public override string ToString() => ToString(_portName);

        private static string ToString(string portName) => "RS232 connection(" + portName + ")";

        public override bool CloseConnectionAfterProgramming => true;

        private class BaudRateDetection
        {
            private const int BaudRateRepeats = 2;

            private readonly ILog _log;

            /// <summary>
            /// Tried in this order, fastest first; the first Open uses index 0.
            /// </summary>
            private static readonly int[] BaudRates = {115200, 57600, 38400, 19200, 9600};

            /// <summary>
            /// Starts at -1 so the first BaudRate read or step lands on index 0.
            /// </summary>
            private int _index = -1;
            private int _testCount;

            public int? FixedBaudRate { get; set; }

            public bool CanAutoDetect => FixedBaudRate == null;
            private bool _isDetected;

            /// <summary>
            /// The getter has a side effect: with neither a fixed nor a stored rate, every read
            /// increments _index.
            /// </summary>
            public int BaudRate => FixedBaudRate ?? (_detectedBaudRate ?? BaudRates[++_index]);

            private int? _detectedBaudRate;

            internal BaudRateDetection(ILog log)
            {
                _log = log;
            }

            /// <summary>
            /// With auto-detection active and no rate stored, the first two errors at a rate
            /// (counts 0 and 1) return true to retry at that rate; the third resets the count,
            /// flushes the buffers and steps to the next rate, so each rate gets three attempts. At
            /// 9600 the third error returns false, and false is also returned when a rate is fixed
            /// or detected.
            /// </summary>
            public bool TryNextBaudRate(SerialPort serialPort)
            {
                if (CanAutoDetect && !_isDetected)
                {
                    // Cleared so StoreDetectedBaudRate takes the rate at the current index rather
                    // than an earlier value.
                    _detectedBaudRate = null;
                    
                    if (_testCount++ < BaudRateRepeats)
                    {
                        return true;
                    }

                    _testCount = 0;
                    
                    if (_index < BaudRates.Length - 1)
                    {
                        serialPort.DiscardInBuffer();
                        serialPort.DiscardOutBuffer();
                        serialPort.BaudRate = BaudRates[++_index];
                        _log.Debug($"Baud rate set to: {serialPort.BaudRate}");
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Restarts the search from the top of the list; _testCount, the stored rate and the
            /// fixed rate are kept.
            /// </summary>
            public void Reset()
            {
                _index = -1;
                _isDetected = false;
            }

            public void StoreDetectedBaudRate()
            {
                _isDetected = true;
                // An already stored rate wins, then a fixed rate, then the rate at the current
                // index; for example, after stepping to index 2, 38400 is stored.
                _detectedBaudRate = _detectedBaudRate ?? FixedBaudRate ?? BaudRates[_index];
            }
        }
    }
}
