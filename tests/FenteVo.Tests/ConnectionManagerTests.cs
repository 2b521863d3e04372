using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.Communication.ConnectionManager;
using FenteVo.Communication.ConnectionManager.Database;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    using Entities = FenteVo.Controller.Entities;

    public class ConnectionManagerTests
    {
        internal class RecordingCallbacks : ProxyCallbacks
        {
            public readonly List<ConnectionState> States = new List<ConnectionState>();
            public RecordingCallbacks() : base(null) { }
            public override void OnConnectionStateChanged(Guid connectionId, ConnectionState state, string methodName = null, CommunicationObject communicationObject = null, ConnectionException exception = null)
            {
                lock (States) States.Add(state);
            }
        }

        internal class TestContext : BaseContext
        {
            public TestContext(ICallbacks callbacks) { Callbacks = callbacks; }
        }

        /// <summary>
        /// An archive of the ID controller of <see cref="ControllerConfigurationTests.IdTable"/>: voltage 8202 = 2300
        /// (230.0), 8203 = 7 with state 1, setpoint 8276 = 55, one history record, the alarm list.
        /// </summary>
        /// <summary>
        /// <see cref="ControllerConfigurationTests.IdTable"/> with its setpoint at the start of the setpoint data.
        /// </summary>
        internal static byte[] IdTable()
        {
            var table = new ControllerConfigurationTests.TableBuilder(400, ControllerType.ID, 0);
            ControllerConfigurationTests.IdTable().CopyTo(table.Bytes, 0);
            return table.U16(232, 0x8000).Finish();
        }

        internal static byte[] IdArchive(Action<MemoryArchive> change = null)
        {
            var archive = new MemoryArchive
            {
                Controller = ControllerType.ID,
                ConfigurationTable = IdTable(),
                IdString = "Genset 1",
                SerialNumber = 4711,
            };
            archive.ValuesData.Add(new ValueData((CommunicationObject)8202, BitConverter.GetBytes((ushort)2300), new byte[0]));
            archive.ValuesData.Add(new ValueData((CommunicationObject)8203, new byte[] { 7 }, new byte[] { 1 }));
            archive.SetpointsData.Add(new SetpointData((CommunicationObject)8276, BitConverter.GetBytes((short)55)));
            archive.AlarmList = AlarmListHelper.GetStandardEmptyAlarmList(AlarmListType.Standard);
            archive.History.Columns.Add(new BinaryHistoryColumn(8202));
            change?.Invoke(archive);
            var stream = new MemoryStream();
            new MemoryArchiveBinarySerializer().Serialize(stream, archive, new ProgramIdentification(ProgramCode.InteliMonitor, new ApplicationVersion(1, 0, 0)));
            return stream.ToArray();
        }

        private static ControllerConnection Open(ConnectionManager manager, string application, byte[] archive, out Guid clientId, RecordingCallbacks callbacks = null)
        {
            var context = new TestContext(callbacks ?? new RecordingCallbacks());
            clientId = manager.RegisterNewClient(context, application);
            return manager.GetConnection(manager.OpenArchive(clientId, new MemoryStream(archive), "archive", context, null));
        }

        /// <summary>
        /// The history is loaded in the background after the connection opens.
        /// </summary>
        internal static Entities.History WaitForHistory(ControllerConnection connection)
        {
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
            var callbacks = new RecordingCallbacks();
            var connection = Open(new ConnectionManager(), "Monitor", IdArchive(), out _, callbacks);

            Assert.Equal(ControllerType.ID, connection.ControllerDescription.ControllerType);
            Assert.Equal(BitConverter.GetBytes((ushort)2300), connection.ReadObject((CommunicationObject)8202));
            Assert.Equal(new byte[] { 1 }, connection.ReadState((CommunicationObject)8203));
            Assert.Equal(BitConverter.GetBytes((short)55), connection.ReadObject((CommunicationObject)8276));
            Assert.Equal("Genset 1", connection.GetIdentificationString());
            Assert.Empty(connection.GetAlarmList().Records);
            Assert.Same(connection.Configuration, WaitForHistory(connection).Configuration);
            Assert.NotEmpty(callbacks.States);
        }

        [Fact]
        public void SetpointWrittenToAnArchiveIsInItsBinaryArchive()
        {
            var manager = new ConnectionManager();
            var connection = Open(manager, "Monitor", IdArchive(), out _);

            connection.WriteObject((CommunicationObject)8276, BitConverter.GetBytes((short)60));
            Assert.Equal(BitConverter.GetBytes((short)60), connection.ReadObject((CommunicationObject)8276));
            // A value is no setpoint: the archive refuses it.
            Assert.Throws<ConnectionException>(() => connection.WriteObject((CommunicationObject)8202, new byte[2]));

            var stream = connection.GetBinaryArchive(ArchiveContentType.ArchiveWithoutLogs);
            stream.Position = 0;
            var saved = new MemoryArchiveBinarySerializer().Deserialize(stream);
            Assert.Equal(ControllerType.ID, saved.Controller);
            Assert.Equal(BitConverter.GetBytes((short)60), saved.SetpointsData.Find((CommunicationObject)8276).Storage);
            Assert.Equal(BitConverter.GetBytes((ushort)2300), saved.ValuesData.Find((CommunicationObject)8202).Storage);
            Assert.Equal(4711u, saved.SerialNumber);
        }

        [Fact]
        public void RestrictedControllerIsOpenedOnlyByItsLegitimateClient()
        {
            var manager = new ConnectionManager();
            var nanoArchive = IdArchive(archive => archive.Controller = ControllerType.InteliNano);

            var refused = Assert.Throws<OpenConnectionException>(() => Open(manager, "Monitor", nanoArchive, out _));
            Assert.Equal(Guid.Empty, refused.ExistingConnectionIdentifier);
            Assert.Equal(ControllerType.InteliNano, Open(manager, "NanoEdit", nanoArchive, out _).ControllerDescription.ControllerType);
        }

        [Fact]
        public void ConnectionsCloseWhenNobodyKeepsThemOpen()
        {
            var manager = new ConnectionManager(TimeSpan.FromMilliseconds(300));
            var kept = Open(manager, "Monitor", IdArchive(), out var clientId);
            var context = new TestContext(new RecordingCallbacks());
            var left = manager.GetConnection(manager.OpenArchive(clientId, new MemoryStream(IdArchive()), "other archive", context, null));

            for (var i = 0; i < 10; i++)
            {
                manager.KeepOpen(kept.Identifier);
                System.Threading.Thread.Sleep(100);
            }

            Assert.Same(kept, manager.GetConnection(kept.Identifier));
            Assert.Throws<ConnectionException>(() => manager.GetConnection(left.Identifier));

            manager.CloseConnection(kept.Identifier, clientId);
            Assert.Throws<ConnectionException>(() => manager.GetConnection(kept.Identifier));
        }

        [Fact]
        public void DatabaseDescribesTheControllersAndTheirLegitimateClients()
        {
            var descriptions = DatabaseFacade.GetControllerDescriptions();
            var il3 = descriptions.Single(d => d.ControllerType == ControllerType.IL3);
            Assert.Equal(0x40000000u, il3.CommunicationStateIdentification);
            Assert.Equal(0x4000u, il3.ConfigurationAddressLow);
            Assert.True(il3.ConfigurationTryReconnectSooner);
            Assert.Null(descriptions.Single(d => d.ControllerType == ControllerType.IL3_AMF).CommunicationStateIdentification);
            Assert.Single(descriptions, d => d.CommunicationStateIdentification == 0x00100400u);

            Assert.True(DatabaseFacade.IsRestricted(ControllerType.InteliNano));
            Assert.True(DatabaseFacade.IsLegitimateConnection("NanoEdit", ControllerType.InteliNano));
            Assert.False(DatabaseFacade.IsLegitimateConnection("Monitor", ControllerType.InteliNano));
            Assert.False(DatabaseFacade.IsRestricted(ControllerType.ID));
        }
    }
}
