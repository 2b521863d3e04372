// Stand-in controller (see Controller.cs), started from the command line:
//   mono ControllerStandIn.exe ARCHIVE [--port N] [--access-code CODE] [--aes] [--airgate ID]
//        [--password P]... [--rs232 LINK] [--baud RATE]
// ARCHIVE is a controller archive file (004's format); --port 0 (the default) takes a free port;
// each --password is the next level's; --rs232 makes the serial line's client end at LINK (socat).
namespace FenteVo.ControllerStandIn
{
    using System;
    using System.Threading;

    public static class Program
    {
        public static void Main(string[] args)
        {
            var standIn = new StandIn { ArchivePath = args[0] };
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": standIn.Port = int.Parse(args[++i]); break;
                    case "--access-code": standIn.AccessCode = args[++i]; break;
                    case "--aes": standIn.Aes = true; break;
                    case "--airgate": standIn.AirgateId = args[++i]; break;
                    case "--password": standIn.Passwords.Add(args[++i]); break;
                    case "--rs232": standIn.Rs232Link = args[++i]; break;
                    case "--baud": standIn.BaudRate = int.Parse(args[++i]); break;
                    default: throw new ArgumentException("Unknown option " + args[i]);
                }
            }

            using (standIn)
            {
                standIn.Start();
                Console.WriteLine($"Controller on 127.0.0.1:{standIn.Port}" + (standIn.Rs232Link != null ? $", RS232 at {standIn.Rs232Link} ({standIn.BaudRate} Bd)" : ""));
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }
}
