/*
 * Synchronous connection to a HID device path that sends and receives messages through a HidQueue,
 * capping data in both directions at 1024 bytes. Open creates the queue, switches auto-detection
 * off and marks the connection connected; a FileLoadException while creating the queue is reported
 * as the device being used by another process. Before each exchange a queue that can no longer
 * read or write is reopened, and timeout changes are applied to the queue's read timeout.
 */
using System.IO;

namespace FenteVo.Communication.Core
{
    using System;
    using Contexts;

    public class HidConnection : SynchronousConnection
    {
        /// <summary>
        /// Auto-detect uses 0.2 s, far shorter than the 5 s standard and one-minute programming
        /// timeouts.
        /// </summary>
        public static readonly TimeoutSettings DefaultTimeouts = new TimeoutSettings(new()
            {
                {TimeoutMode.Standard, TimeSpan.FromSeconds(5)},
                {TimeoutMode.Programming, TimeSpan.FromMinutes(1)},
                {TimeoutMode.AutoDetect, TimeSpan.FromSeconds(0.2)}
            }
        );
        
        private const int HidMaxDataLength = 1024;

        private readonly string _devicePath;

        /// <summary>
        /// Null until Open runs; Close, ReadMessage, WriteMessage, EnsureConnectionIsActive and
        /// HandleTimeoutChange all dereference it, so Open must come first.
        /// </summary>
        private HidQueue _hidQueue;

        public HidConnection(string devicePath, TimeoutSettings timeoutSettings) : base(timeoutSettings, ToString(devicePath))
        {
            _devicePath = devicePath;
            MaxClientToServerDataLength = HidMaxDataLength;
            MaxServerToClientDataLength = HidMaxDataLength;
        }

        protected override byte MaxMessageRepeats => 2;

        /// <summary>
        /// The queue is closed before the base Close runs.
        /// </summary>
        public override void Close()
        {
            _hidQueue.Close();
            base.Close();
        }

        protected override Message CreateMessage(Message.Parameters parameters) => new HidMessage(parameters);
        
        protected override Message ReadMessage() => _hidQueue.Read();

        protected override void WriteMessage(Message message)
        {
            _hidQueue.Write(message);
        }

        public override void Open(IContext context)
        {
            try
            {
                _hidQueue = new HidQueue(_devicePath);
            }
            catch(FileLoadException exception)
            {
                // Only the exception and the internal error are filled; the other fields stay
                // null.
                throw new ConnectionException(null, InternalError.DeviceIsBeingUsedByAnotherProcess, null, null, null, null, exception);
            }
            // Auto-detection is turned off on every open, unlike RS232Connection, which enables it
            // whenever no baud rate is fixed.
            ToggleAutoDetection(false);
            IsConnected = true;
            LogConnectionOpened();
        }
        
        public override string ToString() => ToString(_devicePath);

        internal static string ToString(string devicePath) => "HID connection(" + devicePath + ")";

        public override bool CloseConnectionAfterProgramming => true;

        protected override void EnsureConnectionIsActive(IContext context)
        {
            if (!_hidQueue.CanRead || !_hidQueue.CanWrite)
            {
                // Reopening creates a new queue and assigns it to _hidQueue before the base check
                // runs.
                Open(context);
            }
            base.EnsureConnectionIsActive(context);
        }

        protected override void HandleTimeoutChange()
        {
            _hidQueue.ReadTimeout = TimeoutInMs;
        }
    }
}
