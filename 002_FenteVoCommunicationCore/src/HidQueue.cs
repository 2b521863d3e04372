/*
 * Drives a USB HID device with two background threads. A reader thread reassembles incoming
 * 64-byte reports into HidMessage objects, and a writer thread splits queued messages into
 * reports. Callers use Write to queue a request, which first discards any unread answers, and Read
 * to take the next assembled answer within ReadTimeout milliseconds. Each queue has its own lock
 * and ManualResetEvent; the events only wake waiters, while the queues hold the actual state. When
 * either thread fails it calls Close, which ends the other thread as well, after which CanRead and
 * CanWrite turn false.
 */
using System;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using log4net;
using WinApiWrapper = FenteVo.Cooperation.WinApiWrapper;

namespace FenteVo.Communication.Core
{
    internal class HidQueue
    {
        private readonly ILog _log;
        /// <summary>
        /// Payload bytes carried by one HID report.
        /// </summary>
        private const int DeviceBufferSize = 64;
        /// <summary>
        /// Size of a report buffer: one report ID byte plus 64 payload bytes.
        /// </summary>
        private const int PacketLength = 65;
        private const byte ReportIdentifier = 0;
        /// <summary>
        /// HID frame bytes outside its length field: 6 header bytes plus 2 CRC bytes.
        /// </summary>
        private const int MessageFixedLength = 8;
        private readonly System.IO.FileStream _deviceStream;
        private readonly System.Collections.Generic.Queue<Message> _readMessageQueue = new System.Collections.Generic.Queue<Message>();
        private readonly System.Collections.Generic.Queue<Message> _writeMessageQueue = new System.Collections.Generic.Queue<Message>();
        private readonly System.Threading.ManualResetEvent _readEvent = new System.Threading.ManualResetEvent(false);
        private readonly System.Threading.ManualResetEvent _writeEvent = new System.Threading.ManualResetEvent(false);
        private readonly object _readLock = new object();
        private readonly object _writeLock = new object();
        private readonly System.Threading.Thread _readThread;
        private readonly System.Threading.Thread _writeThread;

        /// <summary>
        /// Set before the stream is closed, so exceptions that the close causes in the threads are
        /// neither logged nor stored.
        /// </summary>
        private bool _isClosing = false;
        /// <summary>
        /// Holds the reader's failure. Read later attaches it as the inner exception of its
        /// TimeoutException, so a caller can see why no answer came.
        /// </summary>
        private Exception _readException = null;

        public HidQueue(string devicePath)
        {
            // The stream is opened before the threads start because both threads use it
            // immediately.
            _deviceStream = this.GetDeviceStream(devicePath);
            _log = new LogWithConnectionId(LogManager.GetLogger(typeof(HidQueue)), HidConnection.ToString(devicePath));

            _readThread = new System.Threading.Thread(ReadingThread);
            _readThread.Start();

            _writeThread = new System.Threading.Thread(WritingThread);
            _writeThread.Start();
        }

        private System.IO.FileStream GetDeviceStream(String devicePath)
        {
            if (IsWindows)
            {
                // access: GENERIC_READ | GENERIC_WRITE, creation: OPEN_EXISTING, flags: FILE_FLAG_OVERLAPPED
                var handle = new Microsoft.Win32.SafeHandles.SafeFileHandle(WinApiWrapper.Kernel32.CreateFile(
                    devicePath, 0xC0000000u,
                    0, System.IntPtr.Zero, 3, 0x40000000, 0), true);

                // An invalid handle is turned into an exception from the last Win32 error, so the
                // constructor fails before any thread starts.
                if (handle.IsInvalid)
                    System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(System.Runtime.InteropServices.Marshal.GetHRForLastWin32Error());

                // Discards input reports the HID driver buffered before this connection opened, so
                // the reader starts with fresh data.
                WinApiWrapper.Hid.HidD_FlushQueue(handle.DangerousGetHandle());

                // isAsync is true to match the overlapped handle. The SafeFileHandle owns the
                // handle, so closing the stream releases it.
                return new System.IO.FileStream(handle, System.IO.FileAccess.ReadWrite, HidQueue.DeviceBufferSize, true);
            }
            else
            {
                // On Unix the device node is opened like a file, with FileShare.None so no other
                // opener can share it.
                return new System.IO.FileStream(devicePath, System.IO.FileMode.Open, System.IO.FileAccess.ReadWrite, System.IO.FileShare.None, HidQueue.DeviceBufferSize, true);
            }
        }

        public Message Read()
        {
            Message message = this.TryGetReadMessage();
            // The queue is checked before waiting, so an answer that is already queued is returned
            // regardless of the event state.
            if (message == null && this._readEvent.WaitOne(this.ReadTimeout))
                message = this.TryGetReadMessage();

            if (message == null)
                throw new System.TimeoutException("The Read operation has timed out.", _readException);

            return message;
        }

        public void Write(Message message)
        {
            lock (_readLock)
            {
                // Queued answers here belong to earlier requests. Clearing them before this
                // request is even queued means its own answer cannot be dropped.
                _readMessageQueue.Clear();
                _readEvent.Reset();
            }
            
            lock (_writeLock)
            {
                _writeMessageQueue.Enqueue(message);
                _writeEvent.Set();
            }
        }

        public void Close()
        {
            // The flag must be set before the stream closes, because closing makes the blocked
            // reader throw.
            _isClosing = true;

            _deviceStream.Close();
            // Wakes the writer, which either finds its queue empty and leaves its loop or fails on
            // the closed stream and exits silently.
            _writeEvent.Set();
        }

        #region IConnection implementation

        /// <summary>
        /// Milliseconds passed to WaitOne; the default 0 means Read does not wait at all, and -1
        /// waits without limit.
        /// </summary>
        public int ReadTimeout { get; set; }

        public bool CanRead
        {
            // False once the reader has ended, whether through failure or Close.
            get { return _readThread.IsAlive; }
        }

        public bool CanWrite
        {
            get { return _writeThread.IsAlive; }
        }

        #endregion

        #region private methods

        private void ReadingThread()
        {
            ThreadUtils.SetCurrentThreadName("HID Reader");
            try
            {
                byte[] messageData = null;
                int dataLeft = 0;
                while (true)
                {
                    var packet = new byte[PacketLength];
                    int bytesRead = _deviceStream.Read(packet, 0, PacketLength);
                    if (bytesRead == 0)
                        throw new System.IO.EndOfStreamException("The device stream has ended.");

                    // On Windows each read returns the report ID byte before the payload, so
                    // payload copying starts at offset 1.
                    int osReportIdentifierOffset = IsWindows ? 1 : 0;

                    // The expected size is 65 bytes on Windows (65 + 1 − 1) and 64 elsewhere (65 +
                    // 0 − 1). A wrong-sized report in the middle of a message is skipped without
                    // resetting messageData, so assembly continues with the next report.
                    if (bytesRead != PacketLength + osReportIdentifierOffset - 1)
                    {
                        _log.Warn($"Wrong packet length ({bytesRead} instead of {PacketLength})");
                        // packet is invalid, wait for next message
                        continue;
                    }

                    // Only the first report of a message carries the length, so the buffer is
                    // sized there: a data length of 100 gives 108 bytes.
                    if (messageData == null)
                    {
                        dataLeft = MessageFixedLength + HidMessage.GetDataLength(packet, osReportIdentifierOffset);
                        messageData = new byte[dataLeft];
                    }

                    // A 108-byte message takes 64 bytes from the first report and 44 from the
                    // second; the rest of the last report is ignored.
                    int bytesToCopy = Math.Min(dataLeft, DeviceBufferSize);

                    Buffer.BlockCopy(packet, osReportIdentifierOffset, messageData, messageData.Length - dataLeft, bytesToCopy);
                    dataLeft -= bytesToCopy;
                    if (dataLeft == 0)
                    {
                        lock (_readLock)
                        {
                            // A parse failure here, such as a bad CRC, leaves the loop through the
                            // catch below, which stores the error and closes the queue.
                            _readMessageQueue.Enqueue(HidMessage.Load(messageData));
                            _readEvent.Set();
                            // Resetting to null makes the next report start a new message.
                            messageData = null;
                        }
                    }

                }
            }
            catch (Exception exception)
            {
                // Exceptions that follow a Close are expected and are neither stored nor logged.
                if (!_isClosing)
                {
                    _readException = exception;
                    _log.Error("Thread failed.", exception);
                    Close();
                }
            }
        }

        private void WritingThread()
        {
            ThreadUtils.SetCurrentThreadName("HID Writer");
            try
            {
                while (true)
                {
                    Message message = TryGetWriteMessage();
                    // WaitOne without a timeout blocks until Write or Close sets the event.
                    if (message == null && _writeEvent.WaitOne())
                        message = TryGetWriteMessage();

                    if (message == null)
                        break;

                    byte[] messageData = message.Save();
                    int dataLeft = messageData.Length;
                    while (dataLeft > 0)
                    {
                        // Each report is report ID 0 plus up to 64 payload bytes, zero-padded. A
                        // 108-byte message takes two reports, the second holding 44 bytes and 20
                        // zeros.
                        var packet = new byte[PacketLength];
                        packet[0] = ReportIdentifier;
                        int bytesToCopy = Math.Min(dataLeft, DeviceBufferSize);
                        Buffer.BlockCopy(messageData, messageData.Length - dataLeft, packet, 1, bytesToCopy);
                        dataLeft -= bytesToCopy;
                        _deviceStream.Write(packet, 0, PacketLength);
                    }
                    // Flushed once per message, after all of its reports are written.
                    _deviceStream.Flush();
                }
            }
            catch (Exception exception)
            {
                if (!_isClosing)
                {
                    _log.Error("Thread failed.", exception);
                    Close();
                }
            }
        }

        private Message TryGetReadMessage()
        {
            lock (_readLock)
            {
                if (_readMessageQueue.Any())
                {
                    // Resetting while messages remain does not strand them, because Read checks
                    // the queue before it waits.
                    _readEvent.Reset();
                    return _readMessageQueue.Dequeue();
                }
            }
            return null;
        }

        private Message TryGetWriteMessage()
        {
            lock (_writeLock)
            {
                if (_writeMessageQueue.Any())
                {
                    // Same pattern for the writer, which also checks its queue before waiting.
                    _writeEvent.Reset();
                    return _writeMessageQueue.Dequeue();
                }
            }
            return null;
        }

        private bool IsWindows
        {
            // Every platform other than Unix takes the Windows path.
            get { return Environment.OSVersion.Platform != PlatformID.Unix; }
        }

        #endregion
    }
}
