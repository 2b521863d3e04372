// Stand-in controller (see Controller.cs): serves it on a loopback TCP port through its Ethernet
// module (or, given a gateway id, behind an Airgate-style relay that first takes that id), and on a
// serial line: a pseudo-terminal pair made by socat, whose one end the client opens as its COM port
// and whose other end the stand-in serves. The line runs at one baud rate: a frame sent while the
// client's end is set to another rate is noise to the controller and gets no answer.
namespace FenteVo.ControllerStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Threading;
    using FenteVo.Communication.Core;

    public class StandIn : IDisposable
    {
        private const int SerialBlockLength = 120;
        private static readonly Dictionary<uint, int> Speeds = new Dictionary<uint, int>
        {
            { 13, 9600 }, { 14, 19200 }, { 15, 38400 }, { 0x1001, 57600 }, { 0x1002, 115200 }
        };

        private TcpListener _listener;
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private Process _socat;
        private FileStream _lineIn;
        private FileStream _lineOut;
        private int _clientEnd = -1;

        public string ArchivePath { get; set; }
        public int Port { get; set; }
        public string AccessCode { get; set; } = "";
        public bool Aes { get; set; }
        public string AirgateId { get; set; }
        public List<string> Passwords { get; } = new List<string>();
        public string Rs232Link { get; set; }
        public int BaudRate { get; set; } = 38400;
        internal Controller Controller { get; private set; }

        public void Start()
        {
            Controller = new Controller(ArchivePath, Passwords);
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "Stand-in TCP" }.Start();
            if (Rs232Link != null)
            {
                StartLine();
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    lock (_clients) _clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "Stand-in connection" }.Start();
                }
            }
            catch (Exception)
            {
                // The listener stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                new EthernetSession(this, client.GetStream()).Serve();
            }
            catch (Exception)
            {
                // The client closed the connection or sent what no controller understands.
            }
            finally
            {
                client.Close();
                lock (_clients) _clients.Remove(client);
            }
        }

        private void StartLine()
        {
            var controllerEnd = Rs232Link + ".controller";
            File.Delete(Rs232Link);
            File.Delete(controllerEnd);
            _socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={Rs232Link} pty,raw,echo=0,link={controllerEnd}") { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(Rs232Link) && File.Exists(controllerEnd)); i++)
            {
                Thread.Sleep(50);
            }

            // One stream each way: Mono's file stream buffer would send read bytes back with a write.
            _lineIn = new FileStream(controllerEnd, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _lineOut = new FileStream(controllerEnd, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
            // O_RDONLY | O_NOCTTY | O_NONBLOCK: only to see the rate the client set on its end.
            _clientEnd = open(Rs232Link, 0x100 | 0x800);
            new Thread(ServeLine) { IsBackground = true, Name = "Stand-in RS232" }.Start();
        }

        private void ServeLine()
        {
            var session = new Session(SerialBlockLength);
            try
            {
                while (true)
                {
                    var length = Session.ReadBytes(_lineIn, 1)[0];
                    var frame = new[] { length }.Concat(Session.ReadBytes(_lineIn, length + RS232Message.FixedLength - 1)).ToArray();
                    if (ClientBaudRate() != BaudRate)
                    {
                        continue;
                    }

                    var request = RS232Message.Load(frame);
                    var reply = new RS232Message(Controller.Answer(request, session)).Save();
                    _lineOut.Write(reply, 0, reply.Length);
                    _lineOut.Flush();
                }
            }
            catch (Exception)
            {
                // The line closed.
            }
        }

        private int ClientBaudRate()
        {
            var termios = new byte[64];
            return tcgetattr(_clientEnd, termios) == 0 && Speeds.TryGetValue(cfgetospeed(termios), out var rate) ? rate : 0;
        }

        public void Dispose()
        {
            _listener?.Stop();
            lock (_clients) _clients.ForEach(c => c.Close());
            if (_socat != null)
            {
                if (!_socat.HasExited) _socat.Kill();
                _socat.WaitForExit();
            }

            if (_clientEnd >= 0) close(_clientEnd);
            _lineIn?.Dispose();
            _lineOut?.Dispose();
        }

        /// <summary>
        /// Lets Mono's serial port open the client's end of the line: its modem-line call goes to
        /// ptyline.c (a pseudo-terminal has no modem lines). Called in the client's process before
        /// its first serial port opens.
        /// </summary>
        public static void MapSerialPortSignalsForPseudoTerminals()
        {
            var library = Path.Combine(Path.GetDirectoryName(typeof(StandIn).Assembly.Location), "libptyline.so");
            mono_dllmap_insert(IntPtr.Zero, "MonoPosixHelper", "set_signal", library, "set_signal");
        }

        [DllImport("__Internal")]
        private static extern void mono_dllmap_insert(IntPtr assembly, string dll, string func, string tdll, string tfunc);

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc")]
        private static extern int close(int fd);

        [DllImport("libc")]
        private static extern int tcgetattr(int fd, byte[] termios);

        [DllImport("libc")]
        private static extern uint cfgetospeed(byte[] termios);
    }
}
