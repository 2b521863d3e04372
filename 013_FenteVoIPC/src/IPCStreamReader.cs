/*
 * Reads one length-prefixed message from a stream in two phases: first a 4-byte length, then that
 * many payload bytes. Read starts an asynchronous read and blocks on waitAnswerEvent until
 * AsyncReadDataDone signals or ReadTimeOut passes. The callback appends each chunk to a
 * MemoryStream shared through the state object and chains further BeginRead calls while bytes
 * remain. A failure inside the callback is stored in asyncException and rethrown by Read after its
 * wait.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;

namespace FenteVo.IPC
{
    public class IPCStreamReader
    {
        private const int RECEIVED_BUFFER = 4096;
        /// <summary>
        /// Milliseconds for each wait in Read; since there is one wait per phase, a whole read can
        /// take up to twice this.
        /// </summary>
        private const int DEFAULT_READ_TIMEOUT = 2000;

        private Stream readFromStream = null;
        private Exception asyncException = null;
        /// <summary>
        /// Set by the callback when a phase completes or fails; Read waits on it once per phase.
        /// </summary>
        private AutoResetEvent waitAnswerEvent = new AutoResetEvent(false);

        public IPCStreamReader(Stream readFromStream)
        {
            this.readFromStream = readFromStream;
            this.ReadTimeOut = DEFAULT_READ_TIMEOUT;
        }

        public void Read(out MemoryStream outputMemoryStream)
        {
            outputMemoryStream = new MemoryStream();
            asyncException = null;
            waitAnswerEvent.Reset();

            // The prefix is exactly 4 bytes, matching the BitConverter.GetBytes(int) that
            // IPCStreamWriter writes.
            byte[] firstReceivedBytesBuffer = new byte[4];
            IPCStreamState ipcStreamState = new IPCStreamState(readFromStream, new MemoryStream(), firstReceivedBytesBuffer, 4, 0);
            readFromStream.BeginRead(firstReceivedBytesBuffer, 0, 4, AsyncReadDataDone, ipcStreamState);

            if (!waitAnswerEvent.WaitOne(ReadTimeOut))
            {
                throw new IPCStreamException(IPCErrorType.ReadingAnswerDataLenTimeOut, string.Empty);
            }

            if (asyncException != null)
            {
                throw asyncException;
            }

            // Decodes in machine byte order, e.g. bytes 10 00 00 00 on a little-endian host give a
            // length of 10.
            int realDataLen = BitConverter.ToInt32(ipcStreamState.Data.ToArray(), 0);

            asyncException = null;

                       
            byte[] subsequentReceivedBytesBuffer = new byte[RECEIVED_BUFFER];
            IPCStreamState ipcStreamState2 = new IPCStreamState(readFromStream, new MemoryStream(), subsequentReceivedBytesBuffer, realDataLen, 0);
            // Asks for at most 4096 bytes at a time; a 10000-byte payload is read as 4096, 4096,
            // then 1808 bytes.
            ipcStreamState2.IPCStream.BeginRead(subsequentReceivedBytesBuffer, 0, Math.Min(subsequentReceivedBytesBuffer.Length, realDataLen), AsyncReadDataDone, ipcStreamState2);

            if (!waitAnswerEvent.WaitOne(ReadTimeOut))
            {
                throw new IPCStreamException(IPCErrorType.ReadingAnswerDataTimeOut, string.Empty);
            }

            if (asyncException != null)
            {
                throw asyncException;
            }

            // Rewound so the caller can deserialize from the start.
            outputMemoryStream = ipcStreamState2.Data;
            outputMemoryStream.Position = 0;
            

        }

        /// <summary>
        /// Completion callback for both phases; it may run on another thread, so results reach Read
        /// only through Data, asyncException and the event.
        /// </summary>
        private void AsyncReadDataDone(IAsyncResult ar)
        {
            IPCStreamState ipcStreamState = ar.AsyncState as IPCStreamState;

            try
            {
                if ((ipcStreamState != null) && ipcStreamState.IPCStream != null)
                {
                    // Received number of bytes
                    int numReceivedBytesInThisPackage = ipcStreamState.IPCStream.EndRead(ar);
                    // No bytes: the other end has closed the stream, and no more data will come.
                    if (numReceivedBytesInThisPackage == 0)
                        throw new EndOfStreamException();
                    // Running total; each chained state carries it forward because state objects
                    // cannot be changed.
                    int numAllReadBytes = numReceivedBytesInThisPackage + ipcStreamState.NumAllReadBytes;

                    // Write bytes content into memory stream
                    ipcStreamState.Data.Write(ipcStreamState.ReceivedBuffer, 0, numReceivedBytesInThisPackage);

                    if (numAllReadBytes < ipcStreamState.NumAllBytesToRead)
                    {
                        // Not all data has come yet, read next part
                        byte[] subsequentReceivedBytesBuffer = new byte[RECEIVED_BUFFER];
                        IPCStreamState ipcStreamState2 = new IPCStreamState(ipcStreamState.IPCStream, ipcStreamState.Data, subsequentReceivedBytesBuffer, ipcStreamState.NumAllBytesToRead, numAllReadBytes);
                        // Requests only what remains, capped at the buffer size, so bytes of any
                        // following message are not consumed.
                        ipcStreamState.IPCStream.BeginRead(subsequentReceivedBytesBuffer, 0, Math.Min(subsequentReceivedBytesBuffer.Length, ipcStreamState.NumAllBytesToRead - numAllReadBytes), AsyncReadDataDone, ipcStreamState2);
                    }
                    else
                    {
                        // all bytes has been received
                        waitAnswerEvent.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, end of stream included, is wrapped and still signals, so Read stops
                // waiting instead of timing out.
                asyncException = new IPCStreamException(IPCErrorType.AsyncReadDataDoneFailed, ex.ToString());
                waitAnswerEvent.Set();
            }
        }

        public int ReadTimeOut
        {
            get;
            set;
        }
    }
}
