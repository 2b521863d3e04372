/*
 * Each package runs on its own background thread, which holds a lock shared by all packages of
 * this client from Started to Stopped, opens a local named pipe client and then asks the package
 * for requests until it returns null. Each request is serialized through IPCUtils, written with
 * IPCStreamWriter, and its answer is read with IPCStreamReader and deserialized. Failures are not
 * thrown to the caller: they are reported through the Error event and end the loop. Stopped is
 * raised in a finally block, so it follows Started even when connecting fails.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace FenteVo.IPC
{
    /// <summary>
    /// Sends the requests of a package one by one over one pipe connection, on a worker thread.
    /// Each answer is handed to the Answer subscribers before the package is asked for its next
    /// request, so a package may build a request from the answers before it. Packages sent while
    /// another is running wait for it.
    /// </summary>
    public class IPCClient : IIPCClient
    {
        /// <summary>
        /// Default for all three timeouts; pipe.Connect reads ConnectionTimeOut as milliseconds, so
        /// by default the client waits 2000 ms for the server.
        /// </summary>
        private const int DEFAULT_TIMEOUT = 2000;

        /// <summary>
        /// A package sent while another runs blocks its own thread here, so two packages never
        /// share or interleave on a pipe. The code does not fix the order in which waiting packages
        /// get the lock.
        /// </summary>
        private readonly object sendLock = new object();

        public IPCClient()
        {
            // The constructor leaves PipeName empty, so it must be set before a package is sent.
            PipeName = "";
            ConnectionTimeOut = DEFAULT_TIMEOUT;
            ReadTimeOut = DEFAULT_TIMEOUT;
            WriteTimeOut = DEFAULT_TIMEOUT;
        }

        public int ConnectionTimeOut { get; set; }

        public int ReadTimeOut { get; set; }

        public int WriteTimeOut { get; set; }

        public string PipeName { get; set; }

        public event EventHandler Connected;
        public event EventHandler Started;
        public event EventHandler Stopped;
        public event IPCAnswerDelegate Answer;
        public event IPCErrorDelegate Error;
        public event IPCStateDelegate RequestSent;
        public event IPCStateDelegate NewRequest;

        /// <summary>
        /// Returns at once. The background thread does not keep the process alive, and every event
        /// of the package is raised on that thread, not the caller's.
        /// </summary>
        public void SendPackageToServer(IIPCPackage package)
        {
            Thread thread = new Thread(() => ProcessPackage(package));
            thread.IsBackground = true;
            thread.Start();
        }

        private void ProcessPackage(IIPCPackage package)
        {
            lock (sendLock)
            {
                Raise(Started);
                try
                {
                    // "." is the local machine. The pipe is disposed when the package ends,
                    // whether after its last request or after an error, so each package gets its
                    // own connection.
                    using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut, PipeOptions.Asynchronous))
                    {
                        try
                        {
                            // In both catch blocks the state carries a null request, because no
                            // request has been taken from the package yet.
                            pipe.Connect(ConnectionTimeOut);
                        }
                        catch (TimeoutException err)
                        {
                            OnError(IPCErrorType.ConnectionTimeOut, err.Message, new IPCPackageState(null, package));
                            return;
                        }
                        catch (Exception err)
                        {
                            OnError(IPCErrorType.CreatingNamedPipeFailed, err.Message, new IPCPackageState(null, package));
                            return;
                        }
                        Raise(Connected);

                        IIPCRequest request;
                        // NextRequest is called only after the previous answer's Answer handlers
                        // have returned. For example, a package that returns A and then B has seen
                        // A's answer before it builds B. A null request ends the package normally.
                        while ((request = package.NextRequest()) != null)
                        {
                            IPCPackageState state = new IPCPackageState(request, package);
                            Raise(NewRequest, state);
                            // The error has already been reported by SendRequest, so the remaining
                            // requests are never asked for.
                            if (!SendRequest(pipe, state))
                                break;
                        }
                    }
                }
                finally
                {
                    Raise(Stopped);
                }
            }
        }

        /// <summary>
        /// Sends one request and hands its answer on; false after an error, which ends the package.
        /// </summary>
        private bool SendRequest(Stream pipe, IPCPackageState state)
        {
            MemoryStream answerStream;
            try
            {
                MemoryStream requestStream;
                // The request is serialized into memory first, so a serialization failure is
                // reported as SendingRequestFailed before anything is written to the pipe.
                IPCUtils.ObjectToStream(out requestStream, state.Request);
                IPCStreamWriter writer = new IPCStreamWriter(pipe);
                writer.WriteTimeOut = WriteTimeOut;
                writer.Write(requestStream);
                // Raised after the write returns and before the answer is awaited. An exception
                // from one of its handlers lands in the general catch below.
                Raise(RequestSent, state);

                IPCStreamReader reader = new IPCStreamReader(pipe);
                reader.ReadTimeOut = ReadTimeOut;
                reader.Read(out answerStream);
            }
            catch (IPCStreamException err)
            {
                OnError(err.IPCError, err.IPCErrorMessage, state);
                return false;
            }
            catch (Exception err)
            {
                OnError(IPCErrorType.SendingRequestFailed, err.Message, state);
                return false;
            }

            object answer;
            try
            {
                answer = IPCUtils.StreamToObject(answerStream);
            }
            catch (Exception err)
            {
                OnError(IPCErrorType.DeSerializationFailed, err.Message, state);
                return false;
            }

            // The is-test is also false for a null answer, which is therefore reported with an
            // empty message; any other unexpected object is reported by its type name.
            if (!(answer is IIPCAnswer))
            {
                OnError(IPCErrorType.UnknownAnswerObject, answer == null ? string.Empty : answer.GetType().ToString(), state);
                return false;
            }

            try
            {
                // Copying the event to a local means an unsubscription between the null check and
                // the call cannot leave a null delegate.
                IPCAnswerDelegate answerHandler = Answer;
                if (answerHandler != null)
                    answerHandler(this, new IPCAnswerArgs((IIPCAnswer)answer, state));
            }
            catch (Exception err)
            {
                // An exception thrown by an Answer handler ends the package just as a transport
                // error does.
                OnError(IPCErrorType.AnswerProcessingFailed, err.Message, state);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passing the event as an argument copies its delegate, so the null check and the call see
        /// the same handlers.
        /// </summary>
        private void Raise(EventHandler handler)
        {
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void Raise(IPCStateDelegate handler, IPCPackageState state)
        {
            if (handler != null)
                handler(this, new IPCStateArgs(state));
        }

        /// <summary>
        /// Error handlers run on the worker thread while the send lock is still held.
        /// </summary>
        private void OnError(IPCErrorType errorType, string message, IPCPackageState state)
        {
            IPCErrorDelegate handler = Error;
            if (handler != null)
                handler(this, new IPCErrorArgs(errorType, message, state));
        }
    }
}
