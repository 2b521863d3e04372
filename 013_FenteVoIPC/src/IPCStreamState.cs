/*
 * Per-read state passed through BeginRead: the stream, the shared output buffer, the chunk buffer,
 * the expected total and the bytes read so far.
 */
using System.IO;

namespace FenteVo.IPC
{
    public class IPCStreamState
    {
        public IPCStreamState(Stream ipcStream, MemoryStream data, byte[] receivedBuffer, int numAllBytesToRead, int numAllReadBytes)
        {
            IPCStream = ipcStream;
            Data = data;
            ReceivedBuffer = receivedBuffer;
            NumAllBytesToRead = numAllBytesToRead;
            NumAllReadBytes = numAllReadBytes;
        }

        public Stream IPCStream { get; private set; }
        /// <summary>
        /// Shared by all chained reads of one phase, so chunks accumulate in arrival order.
        /// </summary>
        public MemoryStream Data { get; private set; }
        public byte[] ReceivedBuffer { get; private set; }
        public int NumAllBytesToRead { get; private set; }
        public int NumAllReadBytes { get; private set; }
    }

}
