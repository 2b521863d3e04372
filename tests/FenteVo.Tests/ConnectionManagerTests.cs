/*
 * Tests for ConnectionManager that open in-memory controller archives built by IdArchive and check
 * what the resulting connections give: values, states, setpoints, history, alarms, hidden
 * parameters, restricted controllers, the keep-open timeout and the controller database. Each test
 * opens connections through Open, which registers a new client with a TestContext carrying
 * RecordingCallbacks and queues a close action in _closes. xUnit calls Dispose after each test,
 * and Dispose runs those actions. Archives are built as MemoryArchive objects, optionally altered
 * by a callback, and serialized to bytes, so each test can vary only what it needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenteVo.Communication.ConnectionManager;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    using Entities = FenteVo.Controller.Entities;

    public class ConnectionManagerTests : IDisposable
    {
        /// <summary>
        /// One close action for each connection opened through Open; connections opened directly
        /// with manager.OpenArchive are not in this list.
        /// </summary>
        private readonly List<Action> _closes = new List<Action>();

        /// <summary>
        /// Closes the connections that the test opened and that are still open.
        /// </summary>
        public void Dispose()
        {
            foreach (var close in _closes)
            {
                // A connection may already be gone when this runs, because the test closed it
                // itself or the keep-open timeout closed it, so the ConnectionException from a
                // second close is ignored.
                try { close(); } catch (ConnectionException) { }
            }
        }

        /// <summary>
        /// Listing ICallbacks again next to ProxyCallbacks makes the interface map to this class's
        /// public members, so the hiding OnValuesOrParametersChanged below is the one called
        /// through ICallbacks. Each list is locked on itself when written, and the tests take the
        /// same lock when reading, in case callbacks arrive on another thread.
        /// </summary>
        internal class RecordingCallbacks : ProxyCallbacks, ICallbacks
        {
            public readonly List<ConnectionState> States = new List<ConnectionState>();
            public readonly List<CommunicationObject> ChangedObjects = new List<CommunicationObject>();
            public RecordingCallbacks() : base(null) { }
            public override void OnConnectionStateChanged(Guid connectionId, ConnectionState state, string methodName = null, CommunicationObject communicationObject = null, ConnectionException exception = null)
            {
                lock (States) States.Add(state);
            }
            /// <summary>
            /// Declared with new rather than override; it is reached through the re-implemented
            /// ICallbacks mapping.
            /// </summary>
            public new void OnValuesOrParametersChanged(Guid connectionId, CommunicationObject[] communicationObjects)
            {
                lock (ChangedObjects) ChangedObjects.AddRange(communicationObjects);
            }
        }

        internal class TestContext : BaseContext
        {
            /// <summary>
            /// The connection manager reaches the callbacks through the context, so this is how a
            /// RecordingCallbacks gets attached to a client.
            /// </summary>
            public TestContext(ICallbacks callbacks) { Callbacks = callbacks; }
        }

        /// <summary>
        /// <see cref="ControllerConfigurationTests.IdTable"/> with its setpoint at the start of the setpoint data.
        /// </summary>
        internal static byte[] IdTable()
        {
            // Builds a 400-byte ID table, copies the configuration test's ID table into its start,
            // then writes 0x8000 as a 16-bit field at offset 232 before Finish returns the bytes.
            var table = new ControllerConfigurationTests.TableBuilder(400, ControllerType.ID, 0);
            ControllerConfigurationTests.IdTable().CopyTo(table.Bytes, 0);
            return table.U16(232, 0x8000).Finish();
        }

        /// <summary>
        /// Two history records of the ID table (reason, time stamp 13.12.2026 12:34:56 and 12:40:00, voltage):
        /// Voltage at 230.0, Current at 229.5.
        /// </summary>
        internal static readonly byte[] IdHistory =
        {
            0, 0, 0x12, 0x34, 0x56, 0x13, 0x12, 0x26, 0, 0xFC, 0x08,
            1, 0, 0x12, 0x40, 0x00, 0x13, 0x12, 0x26, 0, 0xF7, 0x08,
        };

        /// <summary>
        /// An archive of the ID controller of <see cref="IdTable"/>: voltage 8202 = 2300 (230.0), 8203 = 7 with
        /// state 1, setpoint 8276 = 55, the alarm list, the history <see cref="IdHistory"/>, an identification chip
        /// (an ID dongle EEPROM with its CRC, naming the hardware IC-NT, as dongle and chip).
        /// </summary>
        internal static byte[] IdArchive(Action<MemoryArchive> change = null)
        {
            // The 32-byte EEPROM image holds "IC-NT" at offset 10, and its last two bytes hold the
            // CRC16 of bytes 0..29, written in BitConverter's byte order.
            var eeprom = new byte[32];
            Encoding.ASCII.GetBytes("IC-NT").CopyTo(eeprom, 10);
            BitConverter.GetBytes(CyclicRedundancyCheck.CountCRC16(eeprom, 30)).CopyTo(eeprom, 30);
            // The identification chip data is two 34-byte blocks: a two-byte prefix (7, 0x80 and
            // then 8, 0) followed each time by the same EEPROM image.
            var archive = new MemoryArchive
            {
                IdentificationChip = new byte[] { 7, 0x80 }.Concat(eeprom).Concat(new byte[] { 8, 0 }).Concat(eeprom).ToArray(),
                Controller = ControllerType.ID,
                ConfigurationTable = IdTable(),
                IdString = "Genset 1",
                SerialNumber = 4711,
            };
            // Value 8202 gets 2300 as a ushort with an empty state; value 8203 gets storage 7 and
            // state 1, which is what ReadState returns.
            archive.ValuesData.Add(new ValueData((CommunicationObject)8202, BitConverter.GetBytes((ushort)2300), new byte[0]));
            archive.ValuesData.Add(new ValueData((CommunicationObject)8203, new byte[] { 7 }, new byte[] { 1 }));
            archive.SetpointsData.Add(new SetpointData((CommunicationObject)8276, BitConverter.GetBytes((short)55)));
            archive.AlarmList = AlarmListHelper.GetStandardEmptyAlarmList(AlarmListType.Standard);
            // The single history column is object 8202, so each IdHistory record ends with a
            // two-byte voltage; 0x08FC is 2300 and 0x08F7 is 2295.
            archive.History.Columns.Add(new BinaryHistoryColumn(8202));
            archive.History.Data = IdHistory;
            // The change runs after every default is set and before serialization, so a caller can
            // replace the controller, table, history or setpoints.
            change?.Invoke(archive);
            var stream = new MemoryStream();
            new MemoryArchiveBinarySerializer().Serialize(stream, archive, new ProgramIdentification(ProgramCode.InteliMonitor, new ApplicationVersion(1, 0, 0)));
            return stream.ToArray();
        }

        /// <summary>
        /// Every call registers a new client, so two calls on one manager give two client ids even
        /// when they return the same connection. The archive is read from a fresh MemoryStream
        /// named "archive", and the close is queued before GetConnection, so a failed open adds no
        /// action.
        /// </summary>
        private ControllerConnection Open(ConnectionManager manager, string application, byte[] archive, out Guid clientId, RecordingCallbacks callbacks = null)
        {
            var context = new TestContext(callbacks ?? new RecordingCallbacks());
            var client = clientId = manager.RegisterNewClient(context, application);
            var connectionId = manager.OpenArchive(clientId, new MemoryStream(archive), "archive", context, null);
            _closes.Add(() => manager.CloseConnection(connectionId, client));
            return manager.GetConnection(connectionId);
        }

        /// <summary>
        /// The history is loaded in the background after the connection opens.
        /// </summary>
        internal static Entities.History WaitForHistory(ControllerConnection connection)
        {
            // Attempts 0 to 49 swallow the ConnectionException and sleep 100 ms; at attempt 50 the
            // filter no longer matches and the exception escapes, so the wait lasts about five
            // seconds at most.
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    return connection.GetHistory();
                }
                catch (ConnectionException) when (attempt < 50)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        [Fact]
        public void ArchiveGivesValuesSetpointsHistoryAndAlarms()
        {
            var connection = Open(new ConnectionManager(), "Monitor", IdArchive(), out _);

            Assert.Equal(ControllerType.ID, connection.ControllerDescription.ControllerType);
            Assert.Equal(BitConverter.GetBytes((ushort)2300), connection.ReadObject((CommunicationObject)8202));
            Assert.Equal(new byte[] { 1 }, connection.ReadState((CommunicationObject)8203));
            Assert.Equal(BitConverter.GetBytes((short)55), connection.ReadObject((CommunicationObject)8276));
            Assert.Equal("Genset 1", connection.GetIdentificationString());
            Assert.Empty(connection.GetAlarmList().Records);
            var history = WaitForHistory(connection);
            // The history is parsed with the connection's own configuration object, not a copy of
            // it.
            Assert.Same(connection.Configuration, history.Configuration);
            // Reason byte 0 of the first record and reason byte 1 of the second name the Voltage
            // and Current reasons.
            Assert.Equal(new[] { "Voltage", "Current" }, history.Records.Select(record => record.Reason.Name));

            // The records go back into the connection's archive as they came.
            var stream = connection.GetBinaryArchive(ArchiveContentType.ArchiveWithoutLogs);
            // The stream is rewound so deserialization starts at its first byte whatever position
            // GetBinaryArchive left.
            stream.Position = 0;
            Assert.Equal(IdHistory, new MemoryArchiveBinarySerializer().Deserialize(stream).History.Data);
        }

        [Fact]
        public void YoungestHistoryRecordOfAnArchiveIsItsNewest()
        {
            var connection = Open(new ConnectionManager(), "Monitor", IdArchive(), out _);

            // Each record is 11 bytes, so skipping 11 drops the 12:34:56 record and leaves the
            // 12:40:00 one with 229.5.
            Assert.Equal(IdHistory.Skip(11).ToArray(), connection.ReadObject(CommunicationObject.YoungestHistoryRecord));
        }

        [Fact]
        public void ClientsSharingAConnectionGetItsCallbacks()
        {
            var manager = new ConnectionManager();
            var first = new RecordingCallbacks();
            var second = new RecordingCallbacks();
            var connection = Open(manager, "Monitor", IdArchive(), out _, first);
            // The second open from another client with the same archive bytes and name must return
            // the very same connection object.
            Assert.Same(connection, Open(manager, "Scada", IdArchive(), out _, second));
            connection.WriteObject((CommunicationObject)8276, BitConverter.GetBytes((short)60));
            // One setpoint write has to reach the changed-object callbacks of both clients sharing
            // the connection.
            lock (first.ChangedObjects) Assert.Contains((CommunicationObject)8276, first.ChangedObjects);
            lock (second.ChangedObjects) Assert.Contains((CommunicationObject)8276, second.ChangedObjects);
        }

        [Fact]
        public void SetpointWrittenToAnArchiveIsInItsBinaryArchive()
        {
            var manager = new ConnectionManager();
            var connection = Open(manager, "Monitor", IdArchive(), out _);

            // 60 replaces the 55 set in IdArchive, and the following read must already return it.
            connection.WriteObject((CommunicationObject)8276, BitConverter.GetBytes((short)60));
            Assert.Equal(BitConverter.GetBytes((short)60), connection.ReadObject((CommunicationObject)8276));
            // A value is no setpoint: the archive refuses it.
            Assert.Throws<ConnectionException>(() => connection.WriteObject((CommunicationObject)8202, new byte[2]));

            var stream = connection.GetBinaryArchive(ArchiveContentType.ArchiveWithoutLogs);
            stream.Position = 0;
            var saved = new MemoryArchiveBinarySerializer().Deserialize(stream);
            Assert.Equal(ControllerType.ID, saved.Controller);
            // The saved archive keeps the new setpoint together with the untouched value 8202 and
            // serial number 4711.
            Assert.Equal(BitConverter.GetBytes((short)60), saved.SetpointsData.Find((CommunicationObject)8276).Storage);
            Assert.Equal(BitConverter.GetBytes((ushort)2300), saved.ValuesData.Find((CommunicationObject)8202).Storage);
            Assert.Equal(4711u, saved.SerialNumber);
        }

        [Fact]
        public void RestrictedControllerIsOpenedOnlyByItsLegitimateClient()
        {
            var manager = new ConnectionManager();
            // Only the controller type differs from the ID archive; the rest stays the same.
            var nanoArchive = IdArchive(archive => archive.Controller = ControllerType.InteliNano);

            var refused = Assert.Throws<OpenConnectionException>(() => Open(manager, "Monitor", nanoArchive, out _));
            // An empty ExistingConnectionIdentifier shows the refusal is about the client
            // application, not about a connection that is already open.
            Assert.Equal(Guid.Empty, refused.ExistingConnectionIdentifier);
            Assert.Equal(ControllerType.InteliNano, Open(manager, "NanoEdit", nanoArchive, out _).ControllerDescription.ControllerType);
        }

        [Fact]
        public void ConnectionsCloseWhenNobodyKeepsThemOpen()
        {
            // Connections on this manager close after one second without a KeepOpen call.
            var manager = new ConnectionManager(TimeSpan.FromSeconds(1));
            var kept = Open(manager, "Monitor", IdArchive(), out var clientId);
            var context = new TestContext(new RecordingCallbacks());
            // Opened under another name and never passed to KeepOpen; it is not queued in _closes
            // either.
            var left = manager.GetConnection(manager.OpenArchive(clientId, new MemoryStream(IdArchive()), "other archive", context, null));

            // 25 rounds of 100 ms give about 2.5 s, well past the one-second timeout, while kept
            // is refreshed every 100 ms.
            for (var i = 0; i < 25; i++)
            {
                manager.KeepOpen(kept.Identifier);
                System.Threading.Thread.Sleep(100);
            }

            Assert.Same(kept, manager.GetConnection(kept.Identifier));
            Assert.Throws<ConnectionException>(() => manager.GetConnection(left.Identifier));

            // Closing kept here leaves Dispose to close it again, and that second close's
            // ConnectionException is swallowed.
            manager.CloseConnection(kept.Identifier, clientId);
            Assert.Throws<ConnectionException>(() => manager.GetConnection(kept.Identifier));
        }

        /// <summary>
        /// An IL-3 table: setpoint 8276 (Unsigned16, 0..1000) in one group, hidden by visibility condition 0,
        /// which holds while logical state 0, "setpoint 0 equals 55", is true.
        /// </summary>
        internal static byte[] Il3TableWithVisibility()
        {
            // A 900-byte IL-3 table filled field by field at fixed byte offsets with the chained
            // U8, U16 and U32 writers.
            var t = new ControllerConfigurationTests.TableBuilder(900, ControllerType.IL3, 3);
            t.U16(98, 1).U16(104, 2).U32(110, 760).U32(114, 770).U32(118, 790);                 // setpoints: P 1, length 2
            t.U16(760, 8276).U32(770, 15u << 18).U8(775, (byte)DataTypeIdentifier.Unsigned16).U16(782, 1000);
            t.U16(134, 1).U32(136, 800);                                                          // one group: no value/setpoint condition
            t.U16(802, (1 << 9) | 0x1FF).U16(804, 0x1FF).U16(806, 820).U16(808, 830);
            t.U16(820, 1).U16(822, 0);                                                            // item: setpoint 0, hidden by condition 0
            t.U32(421, 840).U16(425, 1);                                                          // one visibility table
            t.U32(840, 720).U16(844, 1).U32(852, 750).U16(856, 1).U32(864, 730).U16(868, 1).U32(870, 740).U16(874, 2).U32(876, 880);
            // The visibility input compares parameter 0, setpoint 8276, with the constant 55.
            t.U8(720, (int)Controller.Configuration.VisibilityInputOperation.ParamEqualConstant).U16(721, 0).U16(723, 55);
            t.U16(730, 0).U8(740, 1).U8(741, 1).U16(750, 1 | (1 << 8));                          // input: state 0; item: input 0 set
            return t.Finish();
        }

        [Fact]
        public void VisibilityConditionHidesTheSetpoint()
        {
            var manager = new ConnectionManager();
            // Reuses IdArchive with IL-3 overrides: the visibility table, empty history data, and
            // a setpoint list holding only 8276 with the given value.
            byte[] Il3Archive(short setpoint) => IdArchive(archive =>
            {
                archive.Controller = ControllerType.IL3;
                archive.ConfigurationTable = Il3TableWithVisibility();
                archive.History.Data = new byte[0];
                archive.SetpointsData.Clear();
                archive.SetpointsData.Add(new SetpointData((CommunicationObject)8276, BitConverter.GetBytes(setpoint)));
            });

            // 55 equals the condition's constant, so 8276 is reported hidden; with 54 the
            // condition does not hold and nothing is hidden.
            var hiding = Open(manager, "Monitor", Il3Archive(55), out _);
            Assert.Equal(new[] { (CommunicationObject)8276 }, hiding.GetHiddenParameters());
            // Opened on its own manager, so it is a separate connection from the one in hiding.
            Assert.Empty(Open(new ConnectionManager(), "Monitor", Il3Archive(54), out _).GetHiddenParameters());

            // Writing 54 makes the connection re-evaluate the condition, and the setpoint is no
            // longer hidden.
            hiding.WriteObject((CommunicationObject)8276, BitConverter.GetBytes((short)54));
            Assert.Empty(hiding.GetHiddenParameters());
        }

        [Fact]
        public void DatabaseDescribesTheControllersAndTheirLegitimateClients()
        {
            var descriptions = DatabaseFacade.GetControllerDescriptions();
            var il3 = descriptions.Single(d => d.ControllerType == ControllerType.IL3);
            Assert.Equal(0x40000000u, il3.CommunicationStateIdentification);
            Assert.Equal(0x4000u, il3.ConfigurationAddressLow);
            Assert.True(il3.ConfigurationTryReconnectSooner);
            // IL3_AMF has no communication state identification, while IL-3 has one.
            Assert.Null(descriptions.Single(d => d.ControllerType == ControllerType.IL3_AMF).CommunicationStateIdentification);
            // Exactly one controller description carries this identification.
            Assert.Single(descriptions, d => d.CommunicationStateIdentification == 0x00100400u);

            // Restricted controllers are opened only by their legitimate application, as the
            // restricted-controller test shows for NanoEdit and Monitor.
            Assert.True(DatabaseFacade.IsRestricted(ControllerType.InteliNano));
            Assert.True(DatabaseFacade.IsLegitimateConnection("NanoEdit", ControllerType.InteliNano));
            Assert.False(DatabaseFacade.IsLegitimateConnection("Monitor", ControllerType.InteliNano));
            Assert.False(DatabaseFacade.IsRestricted(ControllerType.ID));

            // The named command arguments apply to every controller; the ID table describes no engine or breaker command.
            var connection = Open(new ConnectionManager(), "Monitor", IdArchive(), out _);
            // With false the command list holds a named Start command mapped to the engine command
            // number and the Start argument.
            var start = DatabaseFacade.GetCommands(connection, false).Single(command => command.Name == "Start");
            Assert.Equal(CommandNumber.Engine, start.Number);
            Assert.Equal(Controller.Common.CommandArgument.Start, start.Argument);
            // With true the list is empty for this ID table.
            Assert.Empty(DatabaseFacade.GetCommands(connection, true));
        }
    }
}
