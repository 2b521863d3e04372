/*
 * Walks one connection through the connection manager from registration to close. It registers a
 * client under an empty context and opens either an archive stream or an Ethernet link. It then
 * reads the controller description, each value and setpoint, the alarm list and, after polling,
 * the history, before closing the connection for that client. Each raw object is decoded by the
 * data type its description creates. Exit code 1 means wrong arguments; no other exception is
 * caught in Main.
 */
using System;
using System.IO;
using System.Linq;
using FenteVo.Communication.ConnectionManager;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;

namespace FenteVo.ConnectionManagerExample
{
    /// <summary>
    /// Example client of the connection manager: registers itself, opens an archive file (or, with
    /// --ethernet HOST PORT, the controller there) and prints what the controller holds.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Accepts exactly one argument (the archive path) or exactly three starting with
            // --ethernet; for example "--ethernet HOST" alone is two arguments and gets the usage
            // text.
            if (args.Length != 1 && !(args.Length == 3 && args[0] == "--ethernet"))
            {
                Console.Error.WriteLine("Usage: ConnectionManagerExample ARCHIVE | --ethernet HOST PORT");
                return 1;
            }

            var manager = new ConnectionManager();
            IContext context = new EmptyContext();
            var clientId = manager.RegisterNewClient(context, "ConnectionManagerExample");
            Guid connectionId;
            if (args.Length == 3)
            {
                // A port that is not a number makes int.Parse throw here, after the client has
                // already been registered.
                connectionId = manager.OpenEthernet(args[1], int.Parse(args[2]), string.Empty, 1, clientId, context, null);
            }
            else
            {
                // The file is closed as soon as OpenArchive returns, so the later reads work only
                // if the connection has taken what it needs from the stream by then; the full path
                // is passed separately.
                using (var archive = File.OpenRead(args[0]))
                {
                    connectionId = manager.OpenArchive(clientId, archive, Path.GetFullPath(args[0]), context, null);
                }
            }

            var connection = manager.GetConnection(connectionId);
            Console.WriteLine($"Controller: {connection.ControllerDescription.Name}, {connection.GetIdentificationString()}, serial number {connection.GetSerialNumber()}");
            Console.WriteLine("Values:");
            foreach (var value in connection.Configuration.ValuesDescription)
            {
                // The description's Number doubles as the CommunicationObject to read; a null
                // NameDescription leaves the name blank.
                Console.WriteLine($"  {value.Number} {value.NameDescription?.Name}: {Format(value, connection.ReadObject((CommunicationObject)value.Number))}");
            }
            Console.WriteLine("Setpoints:");
            foreach (var setpoint in connection.Configuration.ParametersDescription)
            {
                Console.WriteLine($"  {setpoint.Number} {setpoint.NameDescription?.Name}: {Format(setpoint, connection.ReadObject((CommunicationObject)setpoint.Number))}");
            }
            var alarms = connection.GetAlarmList().Records;
            Console.WriteLine($"Alarm list: {alarms.Count} records");
            foreach (var alarm in alarms)
            {
                Console.WriteLine($"  {(alarm.IsActive ? "active" : "inactive")}{(alarm.IsConfirmed ? "" : ", not confirmed")}: {alarm.Reason?.Name}");
            }
            var history = WaitForHistory(connection);
            Console.WriteLine(history == null
                ? "History: not loaded"
                : $"History: {history.Records.Count} records, columns {string.Join(", ", history.HistoryDescription.Select(column => column.ComObject.Number))}");
            // A null history gives an empty sequence, so the loop is skipped instead of throwing.
            foreach (var record in history?.Records ?? Enumerable.Empty<Controller.Entities.HistoryRecord>())
            {
                // The real-time clock stamp is preferred and engine hours are the fallback; with
                // neither, the line starts with a blank.
                Console.WriteLine($"  {record.TimeStamp?.RealTimeClock?.ToString() ?? record.TimeStamp?.EngineHours?.ToString()} {record.Reason?.Name}");
            }

            manager.CloseConnection(connectionId, clientId);
            return 0;
        }

        private static string Format(IComObjectDescription description, byte[] data)
        {
            // The description creates a fresh data type object, which ReadParameter fills from the
            // raw bytes before ToString formats it.
            var dataType = description.CreateDataType();
            dataType.ReadParameter(data);
            return dataType.ToString();
        }

        /// <summary>
        /// The connection loads the history in the background once it is open; null when it has none after 10 s.
        /// </summary>
        private static Controller.Entities.History WaitForHistory(ControllerConnection connection)
        {
            // 100 attempts with 100 ms sleeps give about 10 s; only a ConnectionException counts
            // as not yet loaded, and any other exception leaves Main.
            for (var attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    return connection.GetHistory();
                }
                catch (Communication.Core.ConnectionException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            return null;
        }
    }
}
