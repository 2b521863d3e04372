/*
 * Runs a named-pipe server that serves up to MaxNumClients clients at once. Each client sends
 * serialized requests, the server raises CreateAnswerForClient to build a reply, and it writes
 * that reply back. Start launches two threads: a main loop that creates one pipe instance at a
 * time and blocks until that instance's wait ends, and a watcher that closes pipes whose clients
 * have dropped. Each connection is then served on the BeginWaitForConnection callback thread. All
 * threads share pipeServerList, locked on itself, as the record of live instances. Stop clears
 * running, closes the listed pipes and waits for the main loop to end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO.Pipes;
using System.Security.Principal;
using System.IO;
using System.Security.AccessControl;

namespace FenteVo.IPC
{
    public class IPCServer : IIPCServer
    {
        private const int IN_BUFFER_SIZE = 1024;
        private const int OUT_BUFFER_SIZE = 1024;
        /// <summary>
        /// Defaults the constructor copies into ReadTimeOut and WriteTimeOut, which are then handed
        /// to every IPCStreamReader and IPCStreamWriter.
        /// </summary>
        private const int DEFAULT_READ_TIMEOUT = 2000;
        private const int DEFAULT_WRITE_TIMEOUT = 2000;

        /// <summary>
        /// Set by Start and cleared by Stop; both background loops poll it, and volatile keeps
        /// those threads from missing the change.
        /// </summary>
        private volatile bool running = false;
        /// <summary>
        /// Set only in ClientConnected, so ConnectNextClient creates no further instance until the
        /// callback for the pending one has run.
        /// </summary>
        private AutoResetEvent waitClientConnected = new AutoResetEvent(false);
        /// <summary>
        /// Signalled once ServerMainLoop has left its loop; Stop blocks on it.
        /// </summary>
        private AutoResetEvent waitStopServer = new AutoResetEvent(false);
        /// <summary>
        /// Holds every pipe instance created and not yet removed; ServerMainLoop compares its Count
        /// against MaxNumClients to decide whether to open another.
        /// </summary>
        private volatile List<PipeServerInfo> pipeServerList = new List<PipeServerInfo>();


        /// <summary>
        /// PipeName stays empty until set, so it must be assigned before Start; until then pipe
        /// creation fails and is retried.
        /// </summary>
        public IPCServer()
        {
            PipeName = "";
            MaxNumClients = 3;
            ReadTimeOut = DEFAULT_READ_TIMEOUT;
            WriteTimeOut = DEFAULT_WRITE_TIMEOUT;
        }

        /// <summary>
        /// Works on a copy of the list so the lock isn't held while pipes are closed. It marks a
        /// pipe Closing so a later pass doesn't close it again.
        /// </summary>
        private void ClientDisconnectedLoop()
        {

            while (running)
            {

                List<PipeServerInfo> pipes;
                lock (pipeServerList) pipes = new List<PipeServerInfo>(pipeServerList);
                foreach (PipeServerInfo psi in pipes)
                {
                    if ((psi.State == PipeServerInfo.PipeServerState.ClientConnected) && (psi.PipeServer != null) && (!psi.PipeServer.IsConnected))
                    {
                        psi.State = PipeServerInfo.PipeServerState.Closing;
                        psi.PipeServer.Close();
                    }
                }

                Thread.Sleep(500);

            }
        }

        /// <summary>
        /// Keeps at most one instance waiting while below the limit. With MaxNumClients 3 and three
        /// entries listed, it rechecks every 200 ms until a finished session removes one.
        /// </summary>
        private void ServerMainLoop()
        {
            while (running)
            {
                if(pipeServerList.Count < MaxNumClients)
                {
                   ConnectNextClient();
                }
                else
                {
                    Thread.Sleep(200);
                }

                
            }

            waitStopServer.Set();
            

        }

        /// <summary>
        /// Adds the new instance to the list before waiting on it, so Stop can close it and the
        /// count includes it.
        /// </summary>
        private void ConnectNextClient() 
        {
            PipeServerInfo psi = null;
            
            try
            {
                PipeSecurity ps = new PipeSecurity();
                
                // Allow Everyone read and write access to the pipe; only the server's own account may create its instances.
                ps.AddAccessRule(new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow));
                if (Environment.OSVersion.Platform == PlatformID.Win32NT) // the rules are used only there, and Mono cannot give the account (WindowsIdentity.User throws)
                    ps.AddAccessRule(new PipeAccessRule(WindowsIdentity.GetCurrent().User, PipeAccessRights.FullControl, AccessControlType.Allow));

                // Pipe access rules exist only on Windows; elsewhere the pipe is made without them.
                NamedPipeServerStream pipe = Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? new NamedPipeServerStream(PipeName, PipeDirection.InOut, MaxNumClients, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, IN_BUFFER_SIZE, OUT_BUFFER_SIZE, ps)
                    : new NamedPipeServerStream(PipeName, PipeDirection.InOut, MaxNumClients, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, IN_BUFFER_SIZE, OUT_BUFFER_SIZE);
                psi = new PipeServerInfo(pipe);
                lock (pipeServerList)
                {
                    if (!running) // Stop has closed the listed pipes already; this one would be waited on forever
                        throw new ObjectDisposedException(PipeName);
                    pipeServerList.Add(psi);
                }

                pipe.BeginWaitForConnection(ClientConnected, psi);
                waitClientConnected.WaitOne();
            }
            catch
            {
                // If the pipe constructor threw, psi is still null: Remove(null) changes nothing,
                // and the NullReferenceException from psi.PipeServer is swallowed by the inner
                // catch.
                lock (pipeServerList) pipeServerList.Remove(psi);
                try
                {
                    psi.PipeServer.Close();
                    psi.PipeServer.Dispose();
                }
                catch
                {
                }

                // A pipe that can't be made (e.g. with no name) is tried again after a pause, not in a busy loop.
                if (running)
                    Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Sets waitClientConnected before serving so the main loop can prepare the next instance
        /// while this thread stays with its client for the whole session. State becomes
        /// ClientConnected even when EndWaitForConnection then throws; the finally block removes
        /// and closes the pipe either way.
        /// </summary>
        private void ClientConnected(IAsyncResult ar)
        {
            PipeServerInfo psi = (PipeServerInfo)ar.AsyncState;
            psi.State = PipeServerInfo.PipeServerState.ClientConnected;

            NamedPipeServerStream pipeServer = psi.PipeServer;

            waitClientConnected.Set();

            try
            {
                pipeServer.EndWaitForConnection(ar);
                ProcessClientData(pipeServer);
            }
            catch 
            { 
            }
            finally
            {
                // Removing the entry frees a slot, which lets ServerMainLoop open a new waiting
                // instance.
                lock (pipeServerList) pipeServerList.Remove(psi);
                try
                {
                    pipeServer.Close();
                    pipeServer.Dispose();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Handles one framed request and its reply per pass. It returns on a read or write
        /// failure, including a timeout, and breaks when the payload is not an IIPCRequest or the
        /// handler leaves Answer null. Closing the pipe is left to ClientConnected.
        /// </summary>
        private void ProcessClientData(NamedPipeServerStream pipeServer)
        {
            try
            {
                while (true)
                {
                    MemoryStream receivedStream = new MemoryStream();
                    IPCStreamReader ipcStreamReader;

                    try
                    {
                        ipcStreamReader = new IPCStreamReader(pipeServer);
                        ipcStreamReader.ReadTimeOut = ReadTimeOut;
                        ipcStreamReader.Read(out receivedStream);
                    }
                    catch 
                    {
                        return;
                    }

                    // Rewinds the filled stream so deserialization starts at its first byte.
                    receivedStream.Position = 0;
                    IIPCRequest answer = IPCUtils.StreamToObject(receivedStream) as IIPCRequest;

                    if (answer == null)
                    {
                        break;
                    }

                    IPCCreateAnswerArgs createAnswer = new IPCCreateAnswerArgs(answer);
                    // The handler is expected to fill in Answer on these args; the result is
                    // checked straight after.
                    OnCreateAnswer(createAnswer);

                    if (createAnswer.Answer == null)
                    {
                        break;
                    }

                    try
                    {
                        IPCStreamWriter ipcStreamWriter = new IPCStreamWriter(pipeServer);
                        ipcStreamWriter.WriteTimeOut = WriteTimeOut;

                        MemoryStream outputAnswerStream;
                        IPCUtils.ObjectToStream(out outputAnswerStream, createAnswer.Answer);
                        ipcStreamWriter.Write(outputAnswerStream);
                    }
                    catch 
                    {                        
                        return;
                    }


                }
            }
            catch 
            {
            }
        }

        /// <summary>
        /// Runs synchronously on the serving thread, so handlers for different clients can run at
        /// the same time.
        /// </summary>
        private void OnCreateAnswer(IPCCreateAnswerArgs args)
        {
            if (CreateAnswerForClient != null)
                CreateAnswerForClient(this, args);
        }

        public string PipeName
        {
            get;
            set;
        }

        /// <summary>
        /// A byte, so at most 255. It is passed as the instance limit to each pipe and compared
        /// with the list count.
        /// </summary>
        public byte MaxNumClients
        {
            get;
            set;
        }

        public int ReadTimeOut
        {
            get;
            set;
        }

        public int WriteTimeOut
        {
            get;
            set;
        }

        

        public event IPCCreateAnswerDelegate CreateAnswerForClient;
        

       

        #region IIPCServer Members

        public void Start()
        {
            // Set before the threads start, since both loops end immediately if it is false.
            running = true;

            Thread serverMainThread = new Thread(ServerMainLoop);
            serverMainThread.Start();

            Thread serverClientDisconnectedThread = new Thread(ClientDisconnectedLoop);
            serverClientDisconnectedThread.Start();
            
        }

        public void Stop()
        {
            // Cleared first so the check inside ConnectNextClient's lock refuses any pipe created
            // after the copy below.
            running = false;

            List<PipeServerInfo> pipesToDisconnect;
            lock (pipeServerList) pipesToDisconnect = new List<PipeServerInfo>(pipeServerList);
            foreach (PipeServerInfo pipeServer in pipesToDisconnect)
            {
                pipeServer.PipeServer.Close();
 
            }

            // Returns only after ServerMainLoop exits, which needs its current ConnectNextClient
            // call to return.
            waitStopServer.WaitOne();
        }

        #endregion
    }

    /// <summary>
    /// Pairs one pipe instance with its lifecycle state, which is shared between the callback and
    /// the watcher thread.
    /// </summary>
    public class PipeServerInfo
    {
        public enum PipeServerState
        {
            /// <summary>
            /// Set at construction; ClientConnected sets ClientConnected, and the watcher sets
            /// Closing when it closes a dropped client.
            /// </summary>
            WaitingForClient,
            ClientConnected,
            Closing
        }

        public PipeServerInfo(NamedPipeServerStream pipeServer)
        {
            PipeServer = pipeServer;
            State = PipeServerState.WaitingForClient;
        }

        public NamedPipeServerStream PipeServer { get; private set; }
        public PipeServerState State { get; set; }

    }
}
