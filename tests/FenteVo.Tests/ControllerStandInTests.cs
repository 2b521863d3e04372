using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenteVo.Communication.ConnectionManager;
using FenteVo.Communication.ConnectionManager.Settings;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.Core.Programming;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.ControllerStandIn;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// The connection manager's connections to the stand-in controller (stubs/ControllerStandIn),
    /// which answers from a controller archive: one test a connection kind, and firmware programming.
    /// </summary>
    public class ControllerStandInTests
    {
        private const string AccessCode = "0042";
        private static readonly CommunicationObject Voltage = (CommunicationObject)8202;
        private static readonly CommunicationObject Setpoint = (CommunicationObject)8276;

        /// <summary>
        /// Timeouts for the bare EthernetConnection from OpenEthernet; the opens through a
        /// ConnectionManager are not given these.
        /// </summary>
        private static readonly TimeoutSettings ShortTimeouts = new TimeoutSettings(new Dictionary<TimeoutMode, TimeSpan>
        {
            { TimeoutMode.Standard, TimeSpan.FromSeconds(5) },
            { TimeoutMode.Programming, TimeSpan.FromSeconds(5) },
            { TimeoutMode.AutoDetect, TimeSpan.FromSeconds(0.3) }
        });

        /// <summary>
        /// An ID controller with its configuration table, a value, a setpoint, an alarm and some
        /// history, in an archive file, served by a stand-in on a free loopback port.
        /// </summary>
        private sealed class ArchivedController : IDisposable
        {
            /// <summary>
            /// GetTempFileName creates an empty file, which the constructor overwrites with the
            /// archive. Dispose deletes it along with every file whose name starts with it, such as
            /// the firmware dumps named Path + ".region-0-0.bin".
            /// </summary>
            public readonly string Path = System.IO.Path.GetTempFileName();
            public readonly StandIn StandIn;

            /// <summary>
            /// configure runs after the defaults (archive path, access code, password "1234") and
            /// before Start, so a test can replace any of them, e.g. an empty access code. change
            /// runs after the ID string and first alarm byte are set, so it can overwrite those
            /// too.
            /// </summary>
            public ArchivedController(Action<StandIn> configure = null, Action<MemoryArchive> change = null)
            {
                // A closing connection saves its archive in the persistent storage: the tests' server.
                Assert.NotNull(PsTestServer.Address);
                File.WriteAllBytes(Path, ConnectionManagerTests.IdArchive(archive =>
                {
                    archive.IdString = "Genset 7";
                    archive.AlarmList[0] = 0x21;
                    change?.Invoke(archive);
                }));

                StandIn = new StandIn { ArchivePath = Path, AccessCode = AccessCode };
                StandIn.Passwords.Add("1234");
                configure?.Invoke(StandIn);
                StandIn.Start();
            }

            /// <summary>
            /// A bare connection to module address 1, outside any ConnectionManager, with the
            /// access code already written. The caller closes it.
            /// </summary>
            public EthernetConnection OpenEthernet()
            {
                var connection = new EthernetConnection("127.0.0.1", StandIn.Port, ShortTimeouts);
                connection.Open(new EmptyContext());
                connection.WriteAccessCode(1, AccessCode, new EmptyContext());
                return connection;
            }

            /// <summary>
            /// Closers for connections opened through Open; an open that throws never reaches the
            /// Add, so failed opens leave no closer.
            /// </summary>
            private readonly List<Action> _closes = new List<Action>();

            /// <summary>
            /// A connection through its own ConnectionManager, closed when the controller is disposed.
            /// </summary>
            public ControllerConnection Open(Func<ConnectionManager, Guid, IContext, Guid> open, ICallbacks callbacks = null)
            {
                // A new manager and client for each connection, so two connections opened in one
                // test share neither.
                var manager = new ConnectionManager();
                var context = new ConnectionManagerTests.TestContext(callbacks ?? new ConnectionManagerTests.RecordingCallbacks());
                var clientId = manager.RegisterNewClient(context, "Monitor");
                var connectionId = open(manager, clientId, context);
                // The closer captures manager, connection id and client id, so Dispose closes each
                // connection through the manager that opened it.
                _closes.Add(() => manager.CloseConnection(connectionId, clientId));
                return manager.GetConnection(connectionId);
            }

            public void Dispose()
            {
                _closes.ForEach(close => close());
                StandIn.Dispose();
                foreach (var file in Directory.GetFiles(System.IO.Path.GetDirectoryName(Path), System.IO.Path.GetFileName(Path) + "*"))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// Records the end of the history loading, besides the values and parameters reported changed.
        /// </summary>
        private class ChangeCallbacks : ConnectionManagerTests.RecordingCallbacks, ICallbacks
        {
            /// <summary>
            /// Set once the history has loaded, with or without error; tests wait on it for up to
            /// five seconds.
            /// </summary>
            public readonly System.Threading.ManualResetEvent HistoryLoaded = new System.Threading.ManualResetEvent(false);
            public Exception HistoryError;
            /// <summary>
            /// This hides the base method, but because the class lists ICallbacks again, calls
            /// through the interface reach this one and not the base's recording.
            /// </summary>
            public new void OnHistoryLoadingCompleted(Guid connectionId, Exception exception)
            {
                // The error is stored before the event is set, so a thread woken by the event
                // reads it.
                HistoryError = exception;
                HistoryLoaded.Set();
            }
        }

        [Fact]
        public void OpenEthernetReadsWritesCommandsAndRefreshesTheController()
        {
            // With Aes on, the wrong-code open below fails as a connection error, unlike the
            // Airgate test, where a wrong code gives AccessCodeIsNotValid.
            using (var controller = new ArchivedController(s => s.Aes = true))
            {
                var port = controller.StandIn.Port;
                // Buffered parameters with a 100 ms refresh; this refresh is what notices the
                // other client's setpoint write below, and the wait loop gives it up to 50 × 100
                // ms = 5 s.
                var settings = new ConnectionSettings { IsParametersBuffered = true, ConfigurationAndStatesRefreshInterval = TimeSpan.FromMilliseconds(100) };
                // The module offers AES: a wrong access code is a wrong key, so it can't read the request.
                Assert.Equal(InternalError.ConnectionError, Assert.Throws<ConnectionException>(() =>
                    controller.Open((m, client, context) => m.OpenEthernet("127.0.0.1", port, "9999", 1, client, context, settings))).InternalError);

                var callbacks = new ChangeCallbacks();
                var connection = controller.Open((m, client, context) => m.OpenEthernet("127.0.0.1", port, AccessCode, 1, client, context, settings), callbacks);
                Assert.Equal(ControllerType.ID, connection.ControllerDescription.ControllerType);
                Assert.Equal("Genset 7", connection.GetIdentificationString());
                // The serial number comes back as raw bytes, of which the first four are read as a
                // UInt32.
                Assert.Equal(4711u, BitConverter.ToUInt32(connection.ReadObject(CommunicationObject.SerialNumber), 0));
                Assert.Equal(BitConverter.GetBytes((ushort)2300), connection.ReadObject(Voltage));
                Assert.Empty(connection.GetAlarmList().Records);
                // The history loads after the open returns, so the test waits for ChangeCallbacks
                // before counting the two records.
                Assert.True(callbacks.HistoryLoaded.WaitOne(5000));
                Assert.Null(callbacks.HistoryError);
                Assert.Equal(2, connection.GetHistory().Records.Count);

                // A wrong password is refused; a setpoint written is read back and kept in the archive file.
                Assert.Equal(ControllerError.InvalidPassword, Assert.Throws<ConnectionException>(() => connection.UserAccessManager.EnterPassword("4321", null)).ControllerError);
                connection.UserAccessManager.EnterPassword("1234", null);
                // The write is accepted only once the password "1234", added in
                // ArchivedController, has been entered.
                connection.WriteObject(Setpoint, BitConverter.GetBytes((short)75));
                Assert.Equal(BitConverter.GetBytes((short)75), connection.ReadObject(Setpoint));
                Assert.Equal(BitConverter.GetBytes((short)75), new MemoryArchiveBinarySerializer().Load(controller.Path).SetpointsData.Find(Setpoint).Storage);

                // Another client changes the setpoint: the refresh reports it.
                lock (callbacks.ChangedObjects) callbacks.ChangedObjects.Clear();
                var other = controller.OpenEthernet();
                // Written over the bare connection, outside the manager that holds the first
                // connection, so that connection can learn of it only through its refresh.
                other.WriteObject(Setpoint, 1, BitConverter.GetBytes((short)80), new EmptyContext());
                other.Close();

                for (int i = 0; i < 50 && !callbacks.ChangedObjects.Contains(Setpoint); i++) System.Threading.Thread.Sleep(100);
                Assert.Contains(Setpoint, callbacks.ChangedObjects);
                // The read gives the other client's 80, not the 75 written earlier.
                Assert.Equal(BitConverter.GetBytes((short)80), connection.ReadObject(Setpoint));

                // The history clearing command clears the controller's history.
                connection.ClearHistory();
                Assert.Empty(new MemoryArchiveBinarySerializer().Load(controller.Path).History.Data);
            }
        }

        [Fact]
        public void OpenEthernetGivesTheHistoryRecordsAndAlarmsOfTheArchive()
        {
            // An IGS-NT table names the reasons (as in ParserTests): two history records, one alarm.
            byte[] Record(byte reason) => new byte[] { reason, 0, 0x12, 0x34, 0x56, 0x13, 0x12, 0x26, 0 }.Concat(new byte[57]).ToArray();
            // Record builds 66 bytes: the reason byte, a zero, six fixed bytes and 57 zeros.
            // Reasons 0 and 1 come back below as the table's "Low oil" and "Overspeed".
            using (var controller = new ArchivedController(change: archive =>
            {
                archive.Controller = ControllerType.IGSNT;
                archive.ConfigurationTable = ControllerConfigurationTests.IgsntTable(ControllerType.IGSNT, "Low oil", "Overspeed");
                archive.ValuesData.Clear();
                archive.SetpointsData.Clear();
                archive.History.Columns.Clear();
                archive.History.Data = Record(0).Concat(Record(1)).ToArray();
                // A 32-byte alarm list of 0xFF, whose first four bytes and the two after them are
                // then overwritten; the assertion below shows these are read as a single alarm
                // with the "Overspeed" reason.
                archive.AlarmList = Enumerable.Repeat((byte)0xFF, 32).ToArray();
                BitConverter.GetBytes((1u << 31) | (3u << 24)).CopyTo(archive.AlarmList, 0);
                BitConverter.GetBytes((ushort)(7 | (1 << 3) | (1 << 14))).CopyTo(archive.AlarmList, 4);
            }))
            {
                var callbacks = new ChangeCallbacks();
                var connection = controller.Open((m, client, context) => m.OpenEthernet("127.0.0.1", controller.StandIn.Port, AccessCode, 1, client, context, null), callbacks);
                Assert.Equal("Overspeed", connection.GetAlarmList().Records.Single().Reason.Name);
                Assert.True(callbacks.HistoryLoaded.WaitOne(5000));
                Assert.Null(callbacks.HistoryError);
                Assert.Equal(new[] { "Low oil", "Overspeed" }, connection.GetHistory().Records.Select(record => record.Reason.Name));
            }
        }

        [Fact]
        public void ClosedConnectionLeavesItsArchiveInThePersistentStorageWhereTheNextOpeningFindsItsConfiguration()
        {
            // A random serial number, so Single below finds only this run's archive among those
            // earlier runs left in the storage.
            var serialNumber = (uint)new Random().Next(1, int.MaxValue);
            // The stored archive names the hardware after the identification chip.
            using (var controller = new ArchivedController(change: archive => archive.SerialNumber = serialNumber))
            {
                var manager = new ConnectionManager();
                var context = new ConnectionManagerTests.TestContext(new ConnectionManagerTests.RecordingCallbacks());
                var clientId = manager.RegisterNewClient(context, "Monitor");
                // Opening and at once closing is enough to put the archive in the persistent
                // storage.
                manager.CloseConnection(manager.OpenEthernet("127.0.0.1", controller.StandIn.Port, AccessCode, 1, clientId, context, null), clientId);

                using (var storage = new PsClient(null, CustomizationMode.UnitTests))
                {
                    // Filters the stored buffered archives by serial number; Single fails if the
                    // closing stored none or several.
                    var stored = storage.Select(CoreObjectType.BufferedArchive, (Func<BufferedArchiveDto, bool>)(a => a.SerialNumber == serialNumber)).Cast<BufferedArchiveDto>().Single();
                    Assert.Equal("IC-NT", stored.HwName);
                    Assert.True(storage.GetFieldDataByGuid(CoreObjectType.BufferedArchive, out var data, stored.Id));
                    var archive = new MemoryArchiveBinarySerializer().Deserialize(new MemoryStream(data));
                    // The stored archive carries the controller's setpoint value, 55.
                    Assert.Equal(BitConverter.GetBytes((short)55), archive.SetpointsData.Find(Setpoint).Storage);

                    // The storage's table for the same CRC and length is taken in place of the controller's: here one whose setpoint has another high limit.
                    var table = new ControllerConfigurationTests.TableBuilder(400, ControllerType.ID, 0);
                    // Starting from the controller's own table bytes, only the 200 written at
                    // offset 238 differs; the final assertion reads that value as the only
                    // setpoint's high limit.
                    archive.ConfigurationTable.CopyTo(table.Bytes, 0);
                    archive.ConfigurationTable = table.U16(238, 200).Finish();
                    var stream = new MemoryStream();
                    new MemoryArchiveBinarySerializer().Serialize(stream, archive, archive.ProgramIdentification);
                    // Replaces the data of the stored record with the changed archive.
                    Assert.True(storage.Update(CoreObjectType.BufferedArchive, stored, stream.ToArray()));
                }

                var connection = controller.Open((m, client, c) => m.OpenEthernet("127.0.0.1", controller.StandIn.Port, AccessCode, 1, client, c, null));
                // 200, not the 100 that the unchanged ID archive gives (see DataContractsTests).
                Assert.Equal(200, connection.Configuration.ParametersDescription.Single().HighLimit.ConstValue);
            }
        }

        [Fact]
        public void OpenAirgateReachesTheControllerThroughTheRelayWithItsGatewayId()
        {
            using (var controller = new ArchivedController(s => s.AirgateId = "GATE-7"))
            {
                var port = controller.StandIn.Port;
                // An unknown gateway id reaches no controller: NoConnection.
                Assert.Equal(ControllerError.NoConnection, Assert.Throws<ConnectionException>(() =>
                    controller.Open((m, client, context) => m.OpenAirgate("127.0.0.1", port, "GATE-8", AccessCode, 1, client, context, null))).ControllerError);
                // The module behind the relay checks the access code it hashes with its nonce (Blowfish).
                Assert.Equal(ControllerError.AccessCodeIsNotValid, Assert.Throws<ConnectionException>(() =>
                    controller.Open((m, client, context) => m.OpenAirgate("127.0.0.1", port, "GATE-7", "9999", 1, client, context, null))).ControllerError);

                var connection = controller.Open((m, client, context) => m.OpenAirgate("127.0.0.1", port, "GATE-7", AccessCode, 1, client, context, null));
                Assert.Equal("Genset 7", connection.GetIdentificationString());
            }
        }

        [Fact]
        public void OpenRs232OnAPseudoTerminalDetectsTheControllersBaudRate()
        {
            var link = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            // The controller runs at 38400 Bd, a rate the client reaches only by stepping down
            // from its starting rate.
            using (var controller = new ArchivedController(s => { s.Rs232Link = link; s.BaudRate = 38400; }))
            {
                // The client starts at 115200 Bd and steps down until the controller answers.
                StandIn.MapSerialPortSignalsForPseudoTerminals();
                // MapSerialPortSignalsForPseudoTerminals is called on the StandIn type before the
                // open; the voltage read afterwards shows requests pass at the detected rate.
                var connection = controller.Open((m, client, context) => m.OpenRs232(link, 1, client, context, null));
                Assert.Equal("Genset 7", connection.GetIdentificationString());
                Assert.Equal(BitConverter.GetBytes((ushort)2300), connection.ReadObject(Voltage));
            }
        }

        [Fact]
        public void WriteFirmwareIsStoredByTheControllerAndItsResultComesBack()
        {
            using (var controller = new ArchivedController())
            {
                var connection = controller.Open((m, client, context) => m.OpenEthernet("127.0.0.1", controller.StandIn.Port, AccessCode, 1, client, context, null));
                // 600 bytes of i × 7 cast to a byte, e.g. i = 37 gives 259, stored as 3.
                var firmware = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray();
                // A header S0 holding "fw", then 30 S1 data records of 20 bytes at 0x1000, 0x1014,
                // … 0x1244, covering all 600 bytes, then an S9 terminator.
                var records = new[] { SRecord(0, 0, Encoding.ASCII.GetBytes("fw")) }
                    .Concat(Enumerable.Range(0, 30).Select(i => SRecord(1, (uint)(0x1000 + 20 * i), firmware.Skip(20 * i).Take(20).ToArray())))
                    .Concat(new[] { SRecord(9, 0, new byte[0]) });
                // The trailing newline ends the last record; the text is sent as ASCII bytes.
                connection.WriteFirmware(Encoding.ASCII.GetBytes(string.Join("\n", records) + "\n"), null, null, true, new EmptyContext());

                // The data records are contiguous, so the region file holds exactly the firmware,
                // in order.
                Assert.Equal(firmware, File.ReadAllBytes(controller.Path + ".region-0-0.bin"));

                // A firmware whose only data record is empty is refused by the controller: its result is the error.
                var failure = Assert.Throws<ConnectionException>(() => connection.WriteFirmware(Encoding.ASCII.GetBytes(
                    string.Join("\n", SRecord(0, 0, new byte[0]), SRecord(1, 0x1000, new byte[0]), SRecord(9, 0, new byte[0])) + "\n"), null, null, true, new EmptyContext()));
                // The controller's refusal surfaces as ProgrammingFailed, with the reason in the
                // programming result code.
                Assert.Equal(ControllerError.ProgrammingFailed, failure.ControllerError);
                Assert.Equal(ProgrammingResultCode.InvalidData, failure.ProgrammingResultCode);
            }
        }

        /// <summary>
        /// Builds one S-record line with a 16-bit address. It writes the count (data length + 3,
        /// for two address bytes and the checksum), the address high byte then low byte, and the
        /// data. The checksum is the one's complement of the byte sum cut to a byte. E.g.
        /// SRecord(1, 0x1000, {1, 2, 3}): bytes 06 10 00 01 02 03 sum to 0x1C, whose complement is
        /// 0xE3, giving "S1061000010203E3". Address bits above 16 are dropped.
        /// </summary>
        private static string SRecord(int type, uint address, byte[] data)
        {
            var bytes = new List<byte> { (byte)(data.Length + 3), (byte)(address >> 8), (byte)address };
            bytes.AddRange(data);
            bytes.Add((byte)~bytes.Aggregate(0, (sum, b) => sum + b));
            return "S" + type + string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        [Fact]
        public void WriteFirmwareReachesAControllerWithoutAnAccessCode()
        {
            // Its module asks for none, also when the connection reconnects after programming.
            using (var controller = new ArchivedController(s => s.AccessCode = ""))
            {
                var connection = controller.Open((m, client, context) => m.OpenEthernet("127.0.0.1", controller.StandIn.Port, "", 1, client, context, null));
                // The empty last element of the Join puts a newline after the S9 record, as the
                // other firmware test does with "\n".
                connection.WriteFirmware(Encoding.ASCII.GetBytes(string.Join("\n", SRecord(0, 0, Encoding.ASCII.GetBytes("fw")), SRecord(1, 0x1000, new byte[] { 1, 2, 3 }), SRecord(9, 0, new byte[0]), "")), null, null, true, new EmptyContext());

                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(controller.Path + ".region-0-0.bin"));
            }
        }
    }
}
