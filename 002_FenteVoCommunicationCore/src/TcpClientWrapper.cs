/*
 * Holds a TcpClient and its network stream for one connection. Open connects and caches the
 * stream, and reads and writes go through that stream. Close and SetTimeout share a lock, so
 * SetTimeout never touches a client that Close is disposing and nulling.
 */
namespace FenteVo.Communication.Core
{
    using System.IO;
    using System.Net.Sockets;

    internal class TcpClientWrapper
    {
        private readonly object _clientCloseLock = new object();

        private Stream _stream;

        internal TcpClient Client { get; private set; }

        internal string Hostname { get; }

        internal int Port { get; }

        internal TcpClientWrapper(string hostname, int port)
        {
            Hostname = hostname;
            Port = port;
        }

        internal void Close()
        {
            lock (_clientCloseLock)
            {
                Client?.Close();
                Client = null;
            }
        }

        internal void SetTimeout(int timeoutInMs)
        {
            lock (_clientCloseLock)
            {
                if (Client != null)
                {
                    Client.ReceiveTimeout = timeoutInMs;
                    Client.SendTimeout = timeoutInMs;
                }
            }
        }

        internal void Open()
        {
            // The TcpClient constructor resolves the host and connects synchronously. If it
            // throws, Client keeps its previous value.
            Client = new TcpClient(Hostname, Port);
            _stream = Client.GetStream();
        }

        internal bool IsAlive()
        {
            var client = Client;
            if (client == null)
            {
                return false;
            }

            // Poll with SelectRead and a 1 ms wait returns true when data is waiting or the peer
            // has closed. The link counts as alive if Poll is false or bytes are available; three
            // "readable but empty" results in a row mean it is gone.
            for (int i = 0; i < 3; i++)
            {
                if (!client.Client.Poll(1000, SelectMode.SelectRead) || client.Available > 0)
                {
                    return true;
                }
            }

            return false;
        }


        internal byte[] ReadBytesFromStream(int length)
        {
            var result = new byte[length];
            int offset = 0;
            do
            {
                // Stream.Read may return fewer bytes than requested, so this loops until length
                // bytes have arrived. A zero-byte read means the peer closed the connection.
                var readCount = _stream.Read(result, offset, length - offset);
                if (readCount == 0)
                {
                    throw new ConnectionException(InternalError.ConnectionError);
                }

                offset += readCount;
            } while (offset < length);

            return result;
        }

        internal void WriteBytesToStream(byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Drops whatever the socket reports as already received and returns whether there was
        /// anything.
        /// </summary>
        internal bool ClearBuffer()
        {
            var available = Client.Available;
            if (available > 0)
            {
                var bytes = new byte[available];
                _stream.Read(bytes, 0, bytes.Length);
                return true;
            }

            return false;
        }
    }
}
