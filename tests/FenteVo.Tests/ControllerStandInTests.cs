using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.Core.Programming;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.ControllerStandIn;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    /// <summary>
    /// The connections of 002 against the stand-in controller (stubs/ControllerStandIn), which
    /// answers from a controller archive: one test a connection kind, and firmware programming.
    /// </summary>
    public class ControllerStandInTests
    {
        private const string AccessCode = "0042";
        private static readonly CommunicationObject Voltage = (CommunicationObject)8202;
        private static readonly CommunicationObject Setpoint = (CommunicationObject)8276;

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
            public readonly string Path = System.IO.Path.GetTempFileName();
            public readonly StandIn StandIn;

            public ArchivedController(Action<StandIn> configure = null)
            {
                var archive = new MemoryArchive
                {
                    Controller = ControllerType.ID,
                    ConfigurationTable = ControllerConfigurationTests.IdTable(),
                    IdString = "Genset 7",
                    SerialNumber = 4711,
                    AlarmList = AlarmListHelper.GetStandardEmptyAlarmList(AlarmListType.Standard),
                };
                archive.AlarmList[0] = 0x21;
                archive.SetpointsData.Add(new SetpointData(Setpoint, new byte[] { 50, 0 }));
                archive.ValuesData.Add(new ValueData(Voltage, BitConverter.GetBytes((ushort)2305), new byte[] { 0 }));
                archive.History.Data = Enumerable.Range(1, 40).Select(i => (byte)i).ToArray();
                new MemoryArchiveBinarySerializer().Save(Path, archive, null);

                StandIn = new StandIn { ArchivePath = Path, AccessCode = AccessCode };
                StandIn.Passwords.Add("1234");
                configure?.Invoke(StandIn);
                StandIn.Start();
            }

            public EthernetConnection OpenEthernet()
            {
                var connection = new EthernetConnection("127.0.0.1", StandIn.Port, ShortTimeouts);
                connection.Open(new EmptyContext());
                connection.WriteAccessCode(1, AccessCode, new EmptyContext());
                return connection;
            }

            public void Dispose()
            {
                StandIn.Dispose();
                foreach (var file in Directory.GetFiles(System.IO.Path.GetDirectoryName(Path), System.IO.Path.GetFileName(Path) + "*"))
                {
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void EthernetConnectionWithAesReadsWritesAndCommandsTheArchivedController()
        {
            using (var controller = new ArchivedController(s => s.Aes = true))
            {
                var context = new EmptyContext();
                // With AES a wrong access code is a wrong key: the module can't read the request.
                var wrongCode = new EthernetConnection("127.0.0.1", controller.StandIn.Port, ShortTimeouts);
                wrongCode.Open(context);
                Assert.Equal(InternalError.ConnectionError, Assert.Throws<ConnectionException>(() => wrongCode.WriteAccessCode(1, "9999", context)).InternalError);
                wrongCode.Close();

                var connection = controller.OpenEthernet();
                Assert.Equal(4711u, BitConverter.ToUInt32(connection.ReadObject(CommunicationObject.SerialNumber, 1, context), 0));
                Assert.Equal("Genset 7", Encoding.ASCII.GetString(connection.ReadObject(CommunicationObject.ControllerIdentificationString, 1, context)).TrimEnd('\0'));
                Assert.Equal(ControllerConfigurationTests.IdTable(), connection.ReadObject(CommunicationObject.ConfigurationTable, 1, context));
                Assert.Equal(2305, BitConverter.ToUInt16(connection.ReadObject(Voltage, 1, context), 0));
                Assert.Equal(0x21, connection.ReadObject(CommunicationObject.AlarmList, 1, context)[0]);

                // A setpoint written is read back and kept in the archive file; a wrong password is refused.
                connection.WriteObject(Setpoint, 1, new byte[] { 75, 0 }, context);
                Assert.Equal(new byte[] { 75, 0 }, connection.ReadObject(Setpoint, 1, context));
                Assert.Equal(new byte[] { 75, 0 }, new MemoryArchiveBinarySerializer().Load(controller.Path).SetpointsData.Find(Setpoint).Storage);
                Assert.Equal(ControllerError.InvalidPassword, Assert.Throws<ConnectionException>(() =>
                    connection.WriteObject(CommunicationObject.PasswordForWrite, 1, BitConverter.GetBytes((ushort)4321), context)).ControllerError);
                Assert.Equal(ControllerError.InvalidPassword, Assert.Throws<ConnectionException>(() =>
                    connection.WriteObject(Setpoint, 1, new byte[] { 1, 0 }, context, 4321)).ControllerError);
                connection.WriteObject(CommunicationObject.PasswordForWrite, 1, BitConverter.GetBytes((ushort)1234), context);
                Assert.Equal(1, BitConverter.ToUInt16(connection.ReadObject(CommunicationObject.PasswordForWrite, 1, context), 0));

                // The command clears the archive's history (whose records 008's History can't
                // lay out for an ID controller: the history length reports the bad record).
                Assert.Equal(ControllerError.BadHistoryRecord, Assert.Throws<ConnectionException>(() => connection.ReadObject(CommunicationObject.HistoryLength, 1, context)).ControllerError);
                connection.ExecuteCommand(1, KnownCommands.ClearHistory.Number, KnownCommands.ClearHistory.Argument, context, 1234);
                Assert.Empty(new MemoryArchiveBinarySerializer().Load(controller.Path).History.Data);
                Assert.Equal(0, BitConverter.ToUInt16(connection.ReadObject(CommunicationObject.HistoryLength, 1, context), 0));

                Assert.Equal(ControllerError.NotAllowedAccess, Assert.Throws<ConnectionException>(() => connection.WriteObject(Voltage, 1, new byte[2], context)).ControllerError);
                connection.Close();
            }
        }

        [Fact]
        public void AirgateConnectionReachesTheControllerThroughTheRelayWithItsGatewayId()
        {
            using (var controller = new ArchivedController(s => s.AirgateId = "GATE-7"))
            {
                var context = new EmptyContext();
                var wrongGateway = new AirgateConnection("127.0.0.1", controller.StandIn.Port, "GATE-8", ShortTimeouts);
                Assert.Equal(ControllerError.NoConnection, Assert.Throws<ConnectionException>(() => wrongGateway.Open(new EmptyContext())).ControllerError);

                // The module behind the relay checks the access code it hashes with its nonce (Blowfish).
                var connection = new AirgateConnection("127.0.0.1", controller.StandIn.Port, "GATE-7", ShortTimeouts);
                connection.Open(context);
                Assert.Equal(ControllerError.AccessCodeIsNotValid, Assert.Throws<ConnectionException>(() => connection.WriteAccessCode(1, "9999", context)).ControllerError);
                Assert.Equal(ControllerError.AccessCodeIsNotValid, Assert.Throws<ConnectionException>(() => connection.ReadObject(CommunicationObject.SerialNumber, 1, context)).ControllerError);
                connection.WriteAccessCode(1, AccessCode, context);
                Assert.Equal(4711u, BitConverter.ToUInt32(connection.ReadObject(CommunicationObject.SerialNumber, 1, context), 0));
                connection.Close();
            }
        }

        [Fact]
        public void Rs232ConnectionOnAPseudoTerminalDetectsTheControllersBaudRate()
        {
            var link = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
            using (var controller = new ArchivedController(s => { s.Rs232Link = link; s.BaudRate = 38400; }))
            {
                // The client starts at 115200 Bd and steps down until the controller answers.
                StandIn.MapSerialPortSignalsForPseudoTerminals();
                var connection = new RS232Connection(link, ShortTimeouts);
                connection.Open(new EmptyContext());
                Assert.Equal(4711u, BitConverter.ToUInt32(connection.ReadObject(CommunicationObject.SerialNumber, 1, new EmptyContext()), 0));
                var table = connection.ReadObject(CommunicationObject.ConfigurationTable, 1, new EmptyContext());
                Assert.Equal(ControllerConfigurationTests.IdTable(), table);
                connection.Close();

                var fixedRate = new RS232Connection(link, ShortTimeouts, 9600);
                fixedRate.Open(new EmptyContext());
                Assert.Throws<ConnectionException>(() => fixedRate.ReadObject(CommunicationObject.SerialNumber, 1, new EmptyContext()));
                fixedRate.Close();
            }
        }

        [Fact]
        public void FirmwareProgrammedByTheProgrammingManagerIsStoredAndItsResultComesBack()
        {
            using (var controller = new ArchivedController())
            {
                var connection = controller.OpenEthernet();
                var firmware = Enumerable.Range(0, 600).Select(i => (byte)(i * 7)).ToArray();
                var records = new[] { SRecord(0, 0, Encoding.ASCII.GetBytes("fw")) }
                    .Concat(Enumerable.Range(0, 30).Select(i => SRecord(1, (uint)(0x1000 + 20 * i), firmware.Skip(20 * i).Take(20).ToArray())))
                    .Concat(new[] { SRecord(9, 0, new byte[0]) });
                connection.GetProgrammingManager(1, new Description(), new EmptyContext())
                    .WriteFirmware(Encoding.ASCII.GetBytes(string.Join("\n", records) + "\n"), (SpiSlot?)null);

                Assert.Equal(firmware, File.ReadAllBytes(controller.Path + ".region-0-0.bin"));
                connection.Close();
            }
        }

        private static string SRecord(int type, uint address, byte[] data)
        {
            var bytes = new List<byte> { (byte)(data.Length + 3), (byte)(address >> 8), (byte)address };
            bytes.AddRange(data);
            bytes.Add((byte)~bytes.Aggregate(0, (sum, b) => sum + b));
            return "S" + type + string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        private class Description : IControllerDescription
        {
            public ControllerType ControllerType { get; set; } = ControllerType.ID;
            public string Name { get; set; }
            public uint ConfigurationAddressHigh { get; set; }
            public uint ConfigurationAddressLow { get; set; }
            public int ConfigurationReconnectDelay { get; set; }
            public bool ConfigurationTryReconnectSooner { get; set; }
            public int FirmwareReconnectDelay { get; set; }
            public bool FirmwareTryReconnectSooner { get; set; }
            public int ProgrammingVersion { get; set; }
        }
    }
}
