/*
 * Writes one message to a stream as a 4-byte length prefix followed by the payload, the framing
 * IPCStreamReader expects. Write builds the framed bytes in memory, starts one asynchronous write,
 * then blocks on waitWriteEvent until AsyncWriteDataDone signals or WriteTimeOut milliseconds
 * pass. An error stored by the callback is rethrown after the wait.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;

namespace FenteVo.IPC
{
    public class IPCStreamWriter
    {
        private const int RECEIVED_BUFFER = 4096;
        private const int DEFAULT_WRITE_TIMEOUT = 2000;

        private Stream writeToStream = null;
        private Exception asyncException = null;
        private AutoResetEvent waitWriteEvent = new AutoResetEvent(false);

        public IPCStreamWriter(Stream writeToStream)
        {
            this.writeToStream = writeToStream;
            this.WriteTimeOut = DEFAULT_WRITE_TIMEOUT;
        }

        public void Write(MemoryStream memoryStreamToWrite)
        {
            try
            {
                MemoryStream outputStreamWithPackageLengthData = new MemoryStream();


                // Write the package length value into memory stream which been writing to stream
                memoryStreamToWrite.Position = 0;
                // The prefix adds 4 bytes, so a 300-byte payload becomes 304 bytes on the stream.
                int allDataLen = (int) memoryStreamToWrite.Length;

                outputStreamWithPackageLengthData.Write(BitConverter.GetBytes(allDataLen), 0, 4);
                outputStreamWithPackageLengthData.Write(memoryStreamToWrite.ToArray(), 0, allDataLen);
                outputStreamWithPackageLengthData.Flush();

                // Reset before BeginWrite so a leftover signal from an earlier call cannot end
                // this wait early.
                waitWriteEvent.Reset();
                asyncException = null;


                // Write the array to the stream
                writeToStream.BeginWrite(outputStreamWithPackageLengthData.ToArray(), 0, (int)outputStreamWithPackageLengthData.Length, AsyncWriteDataDone, null);
                
            }
            catch 
            {
                // Failures while framing or starting the write are reported as
                // SendingRequestFailed with an empty message.
                throw new IPCStreamException(IPCErrorType.SendingRequestFailed, string.Empty);
            }

            if (!waitWriteEvent.WaitOne(WriteTimeOut))
            {
                throw new IPCStreamException(IPCErrorType.SendingRequestTimeOut, string.Empty);
            }

            if (asyncException != null)
            {
                throw asyncException;
            }
            

            
        }

        /// <summary>
        /// Completes the write and signals in finally, so Write's wait ends on success and on
        /// failure alike.
        /// </summary>
        private void AsyncWriteDataDone(IAsyncResult ar)
        {
            try
            {
                // Finish async write
                if (writeToStream != null)
                {
                    writeToStream.EndWrite(ar);
                }
            }
            catch (Exception ex)
            {
                asyncException = new IPCStreamException(IPCErrorType.AsyncWriteDataDoneFailed, ex.ToString());

            }
            finally
            {
                waitWriteEvent.Set();
            }
        }

        public int WriteTimeOut
        {
            get;
            set;
        }

    }
}
