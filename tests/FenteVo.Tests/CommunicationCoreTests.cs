/*
 * Checks the communication core against known bytes and against a controller played by the test
 * itself: message framing and CRC for the Ethernet, Airgate, RS232 and HID kinds, the message
 * ciphers, encrypted firmware images, terminal description parsing, and UDP discovery answered
 * from a loopback socket. The Ethernet tests go through LoopbackController, a TCP server on a
 * loopback port. Its background thread decodes each request according to the cipher state of its
 * connection, answers from the shared Objects dictionary and records writes back into it. Each
 * test fills that dictionary and the failure counters before calling the connection, then asserts
 * on the connection's results and on what the server stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using FenteVo.Communication.Core;
using FenteVo.Communication.Core.Ciphering;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.Core.Programming;
using FenteVo.Communication.Core.Terminals;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Xunit;

namespace FenteVo.Tests
{
    public class CommunicationCoreTests
    {
        /// <summary>
        /// Connect writes this as the access code, and the loopback keys its HMAC-SHA256 with it
        /// when deriving the AES key and IV, so both sides must use the same string.
        /// </summary>
        private const string AccessCode = "0";

        /// <summary>
        /// Every timeout mode gets five seconds, so a request the loopback never answers makes the
        /// call throw within seconds.
        /// </summary>
        private static readonly TimeoutSettings ShortTimeouts = new TimeoutSettings(new Dictionary<TimeoutMode, TimeSpan>
        {
            { TimeoutMode.Standard, TimeSpan.FromSeconds(5) },
            { TimeoutMode.Programming, TimeSpan.FromSeconds(5) },
            { TimeoutMode.AutoDetect, TimeSpan.FromSeconds(5) }
        });

        /// <summary>
        /// The controller address is always 3 and the object is always SerialNumber; only the type,
        /// operation, data and the optional block index and last-block flag vary between calls.
        /// </summary>
        private static Message.Parameters Parameters(Message.Type type, Message.Operation operation, byte[] data, byte? block = null, bool? last = null) =>
            new Message.Parameters { MessageType = type, MessageOperation = operation, ControllerAddress = 3, CommunicationObject = CommunicationObject.SerialNumber, Data = data, BlockIndex = block, IsLastBlock = last };

        [Fact]
        public void MessagesOfEachConnectionKindAreFramedAndParsedWithTheirCrc()
        {
            var data = new byte[] { 1, 2, 3 };
            // Header is the number of bytes ahead of the data for each kind, so a frame is Header
            // + data + 2 CRC bytes. The Ethernet kind's 7 is the identifier that is read back
            // further down.
            var kinds = new (Func<Message.Parameters, Message> Create, Func<byte[], Message> Load, int Header)[]
            {
                (p => new EthernetMessage(p, 7), EthernetMessage.Load, 6),
                (p => new AirgateMessage(p, 7), AirgateMessage.Load, 7),
                (p => new RS232Message(p), RS232Message.Load, 5),
                (p => new HidMessage(p), HidMessage.Load, 6),
            };
            foreach (var kind in kinds)
            {
                var frame = kind.Create(Parameters(Message.Type.ClientToServer, Message.Operation.Normal, data)).Save();
                // With three data bytes the frame lengths are: Ethernet 6 + 3 + 2 = 11, Airgate
                // 12, RS232 10, HID 11.
                Assert.Equal(kind.Header + data.Length + 2, frame.Length);
                // The last two bytes hold, low byte first, the CRC-16 over every byte before them.
                Assert.Equal(CyclicRedundancyCheck.Crc16(frame, 0, frame.Length - 2), BitConverter.ToUInt16(frame, frame.Length - 2));

                // A server-to-client block reply must survive Save and Load with its operation,
                // address, object, data, block index 5 and last-block flag.
                var response = kind.Load(kind.Create(Parameters(Message.Type.ServerToClient, Message.Operation.SendToBlock, data, 5, true)).Save());
                Assert.Equal(Message.Operation.SendToBlock, response.MessageOperation);
                Assert.Equal((byte)3, response.ControllerAddress);
                Assert.Equal(CommunicationObject.SerialNumber, response.CommunicationObject);
                Assert.Equal(data, response.Data);
                Assert.Equal((byte?)5, response.BlockIndex);
                Assert.Equal(true, response.IsLastBlock);

                // Index Header is the first data byte of the client frame, so flipping it breaks
                // the CRC without touching the header.
                frame[kind.Header] ^= 0xFF;
                Assert.Equal(InternalError.InvalidCrc, Assert.Throws<ConnectionException>(() => kind.Load(frame)).InternalError);
                // Three bytes are shorter than any header plus CRC, and they give DataNotParsable
                // rather than InvalidCrc.
                Assert.Equal(InternalError.DataNotParsable, Assert.Throws<ConnectionException>(() => kind.Load(new byte[3])).InternalError);
            }

            Assert.Equal(7, ((EthernetMessage)kinds[0].Load(kinds[0].Create(Parameters(Message.Type.ServerToClient, Message.Operation.SendTo, data)).Save())).Identifier);
            // Frames built with these constructor arguments are refused by Load with the kind's
            // version error. The Ethernet and RS232 kinds get no such case here.
            var airgate = new AirgateMessage(Parameters(Message.Type.ServerToClient, Message.Operation.SendTo, data), 0, 1).Save();
            Assert.Equal(InternalError.InvalidAirgateMessageVersion, Assert.Throws<ConnectionException>(() => AirgateMessage.Load(airgate)).InternalError);
            var hid = new HidMessage(Parameters(Message.Type.ServerToClient, Message.Operation.SendTo, data), 2).Save();
            Assert.Equal(InternalError.InvalidHidMessageVersion, Assert.Throws<ConnectionException>(() => HidMessage.Load(hid)).InternalError);
        }

        [Fact]
        public void WhatOneSideEncryptsTheOtherDecrypts()
        {
            // 21 bytes is a multiple of neither 8 nor 16, so both block ciphers must pad.
            var frame = Enumerable.Range(1, 21).Select(i => (byte)i).ToArray();

            ICipher none = new NoCipher();
            Assert.Equal(frame, none.DecryptMessage(none.EncryptMessage(frame)));

            ICipher aligned = new NoCipherAligned(16);
            var alignedBytes = aligned.EncryptMessage(frame);
            // The first byte counts 16-byte blocks: 21 bytes round up to 32, which is two blocks.
            Assert.Equal(new byte[] { 2 }, alignedBytes.Take(1));
            // The fixed part is that one count byte; from it the remaining length follows as 2 ×
            // 16 = 32.
            Assert.Equal(1, aligned.GetLengthOfFixedPartOfEncryptedMessage(8));
            Assert.Equal(32, aligned.GetLengthOfRemainingPartOfEncryptedMessage(alignedBytes.Take(1).ToArray(), null));
            // Decrypting gives back the padded 32 bytes, and only the first 21 must equal the
            // frame.
            Assert.Equal(frame, aligned.DecryptMessage(alignedBytes).Take(frame.Length));

            // The Ethernet module decrypts what the client encrypts with Blowfish; it answers in plain text.
            ICipher blowfish = new BlowfishCipher();
            var blowfishBytes = blowfish.EncryptMessage(frame);
            // One count byte, plus 21 bytes rounded up to three 8-byte blocks.
            Assert.Equal(1 + 24, blowfishBytes.Length);
            Assert.Equal(frame, BlowfishCipher.DecryptMessage(blowfishBytes).Take(frame.Length));
            // The instance's DecryptMessage hands the module's plain reply back unchanged.
            Assert.Equal(frame, blowfish.DecryptMessage(frame));
        }

        [Fact]
        public void AesKeyIsAgreedAndMessagesAreEncryptedAsTheEthernetConnectionRunsThem()
        {
            using (var controller = new LoopbackController { Aes = true })
            {
                controller.Objects[CommunicationObject.SerialNumber] = BitConverter.GetBytes(1234u);
                var connection = controller.Connect();

                Assert.Equal(1234u, BitConverter.ToUInt32(connection.ReadObject(CommunicationObject.SerialNumber, 1, new EmptyContext()), 0));
                connection.WriteObject(CommunicationObject.ConfigurationTable, 1, new byte[] { 9, 8 }, new EmptyContext());
                Assert.Equal(new byte[] { 9, 8 }, controller.Objects[CommunicationObject.ConfigurationTable]);
                // Crypt runs once for each AES request and once for each AES reply. The read and
                // write above account for four calls, so a count above four means other messages
                // of the connection went through AES as well.
                Assert.True(controller.AesMessages > 4);
                connection.Close();
            }
        }

        [Fact]
        public void EthernetConnectionReadsWritesInBlocksAndExecutesCommands()
        {
            using (var controller = new LoopbackController())
            {
                // 300 bytes is more than the 40 a request may carry and more than the loopback's
                // 100-byte read blocks.
                var big = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
                controller.Objects[CommunicationObject.TerminalDescriptions] = big;
                var connection = controller.Connect();
                var context = new EmptyContext();

                // The module allows 40 bytes a request: more goes in blocks, which the free memory must hold.
                Assert.Equal(40, connection.MaxClientToServerDataLength);
                // Connect read the loopback's nonce and wrote back its hash with the access code;
                // the loopback stored that write like any other object.
                Assert.Equal(Security.GetHashedCredentials(Encoding.ASCII.GetBytes("nonce"), AccessCode), controller.Objects[CommunicationObject.VerifyAccessHash]);
                // The object is read as three blocks of 100. The Start reply carries bytes 0–99
                // and two GetFromBlock replies carry the rest; the third is flagged last because 3
                // × 100 ≥ 300.
                Assert.Equal(big, connection.ReadObject(CommunicationObject.TerminalDescriptions, 1, context));
                // A read in blocks that fails half-way starts again from its first block; each block counts once.
                controller.FailNextBlockReads = 1;
                // The first GetFromBlock now gets UnexpectedMessage. With retries allowed, the
                // connection starts again with Start, which resets the loopback's block counter,
                // and still returns all 300 bytes.
                Assert.Equal(big, connection.ReadObject(CommunicationObject.TerminalDescriptions, 1, new EmptyContext { IsMessageRetryAllowed = true }));
                // The data goes out as SendToBlock messages of at most 40 bytes each; the loopback
                // joins them and stores the whole when the last block arrives.
                connection.WriteObject(CommunicationObject.ConfigurationTable, 1, big, context);
                Assert.Equal(big, controller.Objects[CommunicationObject.ConfigurationTable]);
                controller.Objects[CommunicationObject.MemoryAvailableForBlockWrite] = BitConverter.GetBytes((ushort)100);
                Assert.Equal(InternalError.ClientToServerDataTooLong, Assert.Throws<ConnectionException>(() =>
                    connection.WriteObject(CommunicationObject.TerminalConfigurationTable, 2, big, context)).InternalError);

                // The command counts as done when the controller answers the argument's upper half plus one.
                controller.CommandResult = 3;
                // The upper half of 0x00020005 is 2, so the expected answer is 3. The loopback
                // returns CommandResult whenever CommandArgument is read.
                connection.ExecuteCommand(1, CommandNumber.Engine, 0x00020005, context);
                Assert.Equal(BitConverter.GetBytes((ushort)CommandNumber.Engine), controller.Objects[CommunicationObject.Command]);
                // Answering 2, the upper half without the added one, makes the command
                // NotAccepted.
                controller.CommandResult = 2;
                Assert.Equal(CommandResultCode.NotAccepted, Assert.Throws<ConnectionException>(() =>
                    connection.ExecuteCommand(1, CommandNumber.Engine, 0x00020005, context)).CommandResultCode);

                // An object the controller doesn't know comes back as its error code.
                var error = Assert.Throws<ConnectionException>(() => connection.ReadObject(CommunicationObject.Discovery, 1, context));
                // The loopback answers NonExistingCommunicationObject for an object missing from
                // Objects; the connection reports it as ReadingOfUnknownObject and names the
                // object.
                Assert.Equal(ControllerError.ReadingOfUnknownObject, error.ControllerError);
                Assert.Equal(CommunicationObject.Discovery, error.CommunicationObject);
                connection.Close();
                // After Close the connection itself refuses requests, with NotConnected.
                Assert.Equal(InternalError.NotConnected, Assert.Throws<ConnectionException>(() =>
                    connection.ReadObject(CommunicationObject.SerialNumber, 1, context)).InternalError);
            }
        }

        [Fact]
        public void EthernetConnectionRetriesARecoverableErrorOnlyWhenTheContextAllowsIt()
        {
            using (var controller = new LoopbackController())
            {
                var connection = controller.Connect();
                controller.Objects[CommunicationObject.SerialNumber] = new byte[] { 1, 0, 0, 0 };
                // Each Start read fails with Timeout while this count lasts. The first read may
                // not retry and uses up one failure; the second read meets the other failure and
                // succeeds only by retrying.
                controller.FailNextReads = 2;
                Assert.Equal(ControllerError.Timeout, Assert.Throws<ConnectionException>(() =>
                    connection.ReadObject(CommunicationObject.SerialNumber, 1, new EmptyContext())).ControllerError);
                Assert.Equal(new byte[] { 1, 0, 0, 0 }, connection.ReadObject(CommunicationObject.SerialNumber, 1, new EmptyContext { IsMessageRetryAllowed = true }));
                connection.Close();
            }
        }

        [Fact]
        public void DiscoveryReplyOnLoopbackIsParsedIntoADevice()
        {
            // The assertions below read type 4 back as CmEthernet and access type 3 as IpAddress |
            // AirGate.
            var element = XElement.Parse(@"<device><formatversion>1</formatversion><type>4</type><serialnumber>305419896</serialnumber>
                <firmwareversion>205</firmwareversion><firmwarebuildversion>3012</firmwarebuildversion><ipaddress>127.0.0.1</ipaddress>
                <macaddress>0A0B0C0D0E0F</macaddress><communicationport>23</communicationport><accesstype>3</accesstype>
                <airgateidentifier>ABC123</airgateidentifier><connectedunits>5</connectedunits><isunitslistcomplete>true</isunitslistcomplete>
                <units><unit><type>9</type><name>Gen 1</name><serialnumber>11</serialnumber></unit>
                <unit><type>9</type><name>Gen 3</name><serialnumber>13</serialnumber></unit></units></device>");
            var sent = new DiscoveryDevice();
            sent.Load(element);
            var deviceBytes = new MemoryStream();
            // The reply data is DiscoveryDevice's own serialization of this element, so the
            // manager's parsing is checked against what Save writes.
            sent.Save(deviceBytes);

            var discovered = new List<DeviceDiscoveredEventArgs>();
            // Plays the module on loopback port 2413, where the manager's request must arrive.
            using (var module = new UdpClient(new IPEndPoint(IPAddress.Loopback, 2413)))
            {
                var manager = new UdpDiscoveryManager();
                var received = new ManualResetEventSlim();
                manager.DeviceDiscovered += (s, e) => { discovered.Add(e); received.Set(); };
                // Sent from and to loopback only, not broadcast on the machine's networks.
                typeof(UdpDiscoveryManager).GetMethod("SendDiscoveryRequest", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(manager, new object[] { IPAddress.Loopback, IPAddress.Loopback });

                IPEndPoint client = null;
                // The manager's request is an Ethernet frame that asks SendMe for the Discovery
                // object.
                var request = EthernetMessage.Load(module.Receive(ref client));
                Assert.Equal(CommunicationObject.Discovery, request.CommunicationObject);
                Assert.Equal(Message.Operation.SendMe, request.MessageOperation);
                // An unparsable datagram ahead of the real reply must be dropped, since exactly
                // one device may be reported.
                var garbage = new byte[] { 1, 2, 3 };
                module.Send(garbage, garbage.Length, client);
                var reply = new EthernetMessage(new Message.Parameters { MessageOperation = Message.Operation.SendTo, CommunicationObject = CommunicationObject.Discovery, Data = deviceBytes.ToArray() }).Save();
                module.Send(reply, reply.Length, client);

                // Waits up to five seconds for the DeviceDiscovered handler to signal.
                Assert.True(received.Wait(5000));
                manager.StopListening();
            }

            var device = Assert.Single(discovered).Device;
            Assert.Equal(DiscoveryDevice.DeviceType.CmEthernet, device.Type);
            Assert.Equal(305419896u, device.SerialNumber);
            Assert.Equal(sent.FirmwareVersion.ToString(), device.FirmwareVersion.ToString());
            Assert.Equal(IPAddress.Loopback, device.IPAddress);
            Assert.Equal("0A0B0C0D0E0F", device.MACAddress.ToString());
            Assert.Equal(23, device.CommunicationPort);
            Assert.Equal(DiscoveryDevice.AccessType.IpAddress | DiscoveryDevice.AccessType.AirGate, device.SelectedAccessType);
            Assert.Equal("ABC123", device.AirgateIdentifier);
            Assert.True(device.IsUnitsListComplete);
            Assert.Equal(new[] { "Gen 1", "Gen 3" }, device.Units.Select(u => u.Name));
            Assert.Equal(new uint[] { 1, 3 }, device.Units.Select(u => u.Address));
            Assert.Equal(new uint[] { 11, 13 }, device.Units.Select(u => u.SerialNumber));
        }

        [Fact]
        public void EncryptedFirmwareImageIsReadAndProgrammedWithItsIdentification()
        {
            // The body fields come in this order: two leading bytes (the second, 7, is read back
            // as DeviceIdentification), the firmware identification, the checksum, a two-byte
            // sectors map, the count 5, and then the five firmware bytes.
            var body = new List<byte> { 2, 7 };
            body.AddRange(BitConverter.GetBytes(0x01020304u));
            body.AddRange(BitConverter.GetBytes(0xCAFEBABEu));
            body.AddRange(new byte[] { 0xF0, 0x0F });
            body.AddRange(BitConverter.GetBytes(5u));
            body.AddRange(new byte[] { 10, 20, 30, 40, 50 });
            // The image is a leading 0, then the CRC-32 of the body, then the body.
            var image = new List<byte> { 0 };
            image.AddRange(BitConverter.GetBytes(CyclicRedundancyCheck.CountCRC32(body.ToArray(), (uint)body.Count)));
            image.AddRange(body);

            var firmware = new EncryptedFirmware();
            firmware.Load(image.ToArray());
            Assert.Equal(7, firmware.DeviceIdentification);
            Assert.Equal(0x01020304u, firmware.FirmwareIdentification);
            Assert.Equal(0xCAFEBABEu, firmware.Checksum);
            Assert.Equal(new byte[] { 0xF0, 0x0F }, firmware.SectorsMap);
            Assert.Equal(new byte[] { 10, 20, 30, 40, 50 }, firmware.Firmware);

            var corrupted = image.ToArray();
            corrupted[corrupted.Length - 1] ^= 1;
            // Flipping the last firmware bit breaks the CRC-32, and Load throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new EncryptedFirmware().Load(corrupted));
            corrupted[0] = 1;
            // This copy still has the broken CRC, yet a leading 1 gives NotSupportedException, so
            // the first byte is checked before the CRC.
            Assert.Throws<NotSupportedException>(() => new EncryptedFirmware().Load(corrupted));

            using (var controller = new LoopbackController())
            {
                var connection = controller.Connect();
                // Programming runs against the loopback, whose ProgramResult the constructor
                // preset to Success.
                connection.GetProgrammingManager(1, new Description(), new EmptyContext()).WriteFirmware(image.ToArray(), SpiSlot.B);
                // The begin record repeats the body's device identification, firmware
                // identification, checksum and sectors map. Its bytes 5, 0, 0, 0 equal the
                // four-byte count 5 in the body.
                var begin = new List<byte> { 0x04, 5, 0, 0, 0, 7 };
                begin.AddRange(BitConverter.GetBytes(0x01020304u));
                begin.AddRange(BitConverter.GetBytes(0xCAFEBABEu));
                begin.AddRange(new byte[] { 0xF0, 0x0F });
                Assert.Equal(begin.ToArray(), controller.Objects[CommunicationObject.ProgramBeginX]);
                // Exactly one ProgramDataX write arrives: four zero bytes followed by the five
                // firmware bytes.
                Assert.Equal(new byte[] { 0, 0, 0, 0, 10, 20, 30, 40, 50 }, Assert.Single(controller.ProgramData));
                connection.Close();
            }
        }

        [Fact]
        public void TerminalDescriptionsAreParsedAndTheirVersionAndLengthChecked()
        {
            // One 64-byte description. The failing cases below show byte 0 as its version (1) and
            // byte 1 as its length (64).
            var description = new byte[64];
            description[0] = 1;
            description[1] = 64;
            description[2] = 0x21;
            description[3] = 4;
            description[4] = 2;
            BitConverter.GetBytes((ushort)102).CopyTo(description, 6);
            BitConverter.GetBytes((ushort)5).CopyTo(description, 10);
            BitConverter.GetBytes((ushort)3).CopyTo(description, 12);
            description[14] = 1;
            description[15] = 4;
            Enumerable.Range(1, 16).Select(i => (byte)i).ToArray().CopyTo(description, 24);
            // Three header bytes, then two copies of the description. The third header byte
            // matches the bytes that follow: 128 for two descriptions here, 64 for one below.
            var data = new byte[] { 0, 2, 128 }.Concat(description).Concat(description).ToArray();

            // The offsets set above come back as follows: 2 → id 0x21, 3 → branch 4, 4 → instance
            // 2, 6 → software version 102, 10 → feature flags 5, 12 → status flags 3, 14 and 15 →
            // supported configuration range 1–4, and 24 onward → the images' MD5 hash.
            var terminals = TerminalDescriptions.Parse(data).ToList();
            Assert.Equal(2, terminals.Count);
            var terminal = terminals[0];
            Assert.Equal(0x21, terminal.TerminalIdentification.TerminalId);
            Assert.Equal(2, terminal.TerminalIdentification.TerminalInstance);
            Assert.Equal(4, terminal.Branch);
            Assert.Equal(new ApplicationVersion((ushort)102, (ushort)0).ToString(), terminal.SoftwareVersion.ToString());
            Assert.True(terminal.Features.IsSplashScreenSupported);
            Assert.True(terminal.Features.IsImagesDataSupported);
            Assert.False(terminal.Features.IsServiceScreenSupported);
            Assert.True(terminal.Status.IsFirmwareValid && terminal.Status.AreImagesValid && !terminal.Status.AreFontsValid);
            Assert.Equal(1, terminal.SupportedCfgTerminalMin);
            Assert.Equal(4, terminal.SupportedCfgTerminalMax);
            Assert.Equal(Enumerable.Range(1, 16).Select(i => (byte)i), terminal.ActualImagesMd5Hash);
            // A null buffer gives null rather than an exception.
            Assert.Null(TerminalDescriptions.Parse(null));

            // Cutting the data to 100 bytes leaves 97 of the 128 bytes announced. Parse throws
            // DataNotParsable at once, before the result is enumerated.
            Assert.Equal(InternalError.DataNotParsable, Assert.Throws<ConnectionException>(() => TerminalDescriptions.Parse(data.Take(100).ToArray())).InternalError);
            // A header whose first byte is 1 instead of 0 is refused as well.
            Assert.Throws<ConnectionException>(() => TerminalDescriptions.Parse(new byte[] { 1, 0, 0 }));
            description[0] = 2;
            // Checks inside a description run only while the result is enumerated, hence ToList
            // here; version 2 is refused.
            Assert.Throws<ConnectionException>(() => TerminalDescriptions.Parse(new byte[] { 0, 1, 64 }.Concat(description).ToArray()).ToList());
            description[0] = 1;
            description[1] = 63;
            // A length byte of 63 against the 64 bytes given is refused.
            Assert.Throws<ConnectionException>(() => TerminalDescriptions.Parse(new byte[] { 0, 1, 64 }.Concat(description).ToArray()).ToList());
        }

        /// <summary>
        /// Controller description handed to the programming manager; only the two configuration
        /// addresses get values other than defaults.
        /// </summary>
        private class Description : IControllerDescription
        {
            public ControllerType ControllerType { get; set; }
            public string Name { get; set; }
            public uint ConfigurationAddressHigh { get; set; } = 0x7FFF;
            public uint ConfigurationAddressLow { get; set; } = 0x4000;
            public int ConfigurationReconnectDelay { get; set; }
            public bool ConfigurationTryReconnectSooner { get; set; }
            public int FirmwareReconnectDelay { get; set; }
            public bool FirmwareTryReconnectSooner { get; set; }
            public int ProgrammingVersion { get; set; }
        }

        /// <summary>
        /// The controller's Ethernet module on a loopback TCP port, played by the test: it answers the
        /// module version (Blowfish, or AES with an ECDH key exchange), the access code and the reads
        /// and writes of its objects, with the module's framing, blocks and error replies.
        /// </summary>
        private sealed class LoopbackController : IDisposable
        {
            /// <summary>
            /// Reads longer than this go out in 100-byte blocks; shorter ones go out in one SendTo
            /// reply.
            /// </summary>
            private const int BlockDataLength = 100;
            /// <summary>
            /// Port 0 lets the system pick a free port, and Connect reads it back from
            /// LocalEndpoint.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly Thread _thread;
            private static readonly ECDomainParameters Domain = CreateDomain();
            /// <summary>
            /// Holds only the latest accepted client, so that Dispose can close it.
            /// </summary>
            private TcpClient _client;
            /// <summary>
            /// Collects the data of a block write until its last block arrives.
            /// </summary>
            private readonly List<byte> _blockWrite = new List<byte>();
            /// <summary>
            /// The object being read and the index of its next block are kept between GetFromBlock
            /// requests; each Start sets both afresh.
            /// </summary>
            private byte[] _pendingRead;
            private int _readBlock;
            /// <summary>
            /// Set once the client writes its ECDH public key, and reset for each new connection.
            /// While it is null, Serve does not switch to AES.
            /// </summary>
            private Aes _aes;

            public bool Aes { get; set; }
            public int AesMessages { get; private set; }
            /// <summary>
            /// Number of coming Start reads that get a Timeout error instead of data.
            /// </summary>
            public int FailNextReads { get; set; }
            /// <summary>
            /// Number of coming GetFromBlock requests that are answered with UnexpectedMessage.
            /// </summary>
            public int FailNextBlockReads { get; set; }
            /// <summary>
            /// Returned as four bytes when the client reads CommandArgument.
            /// </summary>
            public uint CommandResult { get; set; }
            /// <summary>
            /// Both the test and the server thread read and write this. Objects absent from it give
            /// a NonExistingCommunicationObject error.
            /// </summary>
            public Dictionary<CommunicationObject, byte[]> Objects { get; } = new Dictionary<CommunicationObject, byte[]>();
            public List<byte[]> ProgramData { get; } = new List<byte[]>();

            public LoopbackController()
            {
                // These are values the connection reads from the controller: the message data
                // lengths that yield the 40-byte request limit, 1000 bytes free for block writes,
                // and a successful programming result.
                Objects[CommunicationObject.MaxMessageDataLengths] = new byte[] { 2, 200, 0, 40, 0, 0, 0 };
                Objects[CommunicationObject.MemoryAvailableForBlockWrite] = BitConverter.GetBytes((ushort)1000);
                Objects[CommunicationObject.ProgramResult] = BitConverter.GetBytes((ushort)ProgrammingResultCode.Success);
                // Started before the thread, so Connect finds a bound port and its connection
                // waits until Serve accepts it.
                _listener.Start();
                _thread = new Thread(Serve) { IsBackground = true };
                _thread.Start();
            }

            public EthernetConnection Connect()
            {
                // Opens the connection and writes the access code, which makes the loopback send
                // its nonce and store the hash.
                var connection = new EthernetConnection("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port, ShortTimeouts);
                connection.Open(new EmptyContext());
                connection.WriteAccessCode(1, AccessCode, new EmptyContext());
                return connection;
            }

            /// <summary>
            /// Serves one client at a time and answers each frame before reading the next.
            /// </summary>
            private void Serve()
            {
                try
                {
                    while (true)
                    {
                        _client = _listener.AcceptTcpClient();
                        var stream = _client.GetStream();
                        var cipher = 0; // 0 plain, 1 Blowfish, 2 aligned to 16, 3 AES
                        // Each new connection starts plain and without an AES key.
                        _aes = null;
                        try
                        {
                            while (true)
                            {
                                byte[] frame;
                                if (cipher == 0)
                                {
                                    // A plain frame is eight bytes, whose first two give the count
                                    // of bytes still to read.
                                    var head = Read(stream, 8);
                                    frame = head.Concat(Read(stream, BitConverter.ToUInt16(head, 0))).ToArray();
                                }
                                else
                                {
                                    // An encrypted frame starts with a block count, followed by
                                    // that many blocks: 8 bytes each for Blowfish, 16 otherwise.
                                    // Aligned blocks are taken as they are, and AES blocks go
                                    // through Crypt.
                                    var blocks = Read(stream, 1)[0];
                                    var body = Read(stream, blocks * (cipher == 1 ? 8 : 16));
                                    frame = cipher == 1 ? BlowfishCipher.DecryptMessage(new[] { blocks }.Concat(body).ToArray())
                                        : cipher == 2 ? body : Crypt(body, false);
                                    // Drops the padding, keeping the length field's value plus
                                    // eight bytes.
                                    frame = frame.Take(BitConverter.ToUInt16(frame, 0) + 8).ToArray();
                                }

                                var request = EthernetMessage.Load(frame);
                                var reply = Answer(request);
                                // The reply echoes the request's identifier.
                                var replyBytes = new EthernetMessage(reply, request.Identifier).Save();
                                // In both 16-byte modes the reply is padded to blocks behind a
                                // count byte, and in AES mode the blocks after that byte are
                                // encrypted. In Blowfish mode the answer goes out plain.
                                if (cipher >= 2)
                                {
                                    replyBytes = new NoCipherAligned(16).EncryptMessage(replyBytes);
                                    if (cipher == 3) replyBytes = new[] { replyBytes[0] }.Concat(Crypt(replyBytes.Skip(1).ToArray(), true)).ToArray();
                                }

                                stream.Write(replyBytes, 0, replyBytes.Length);
                                // Only the first exchange is plain. The switch to AES comes after
                                // the reply to the write that set the key, so that reply still
                                // goes out unencrypted.
                                if (cipher == 0) cipher = Aes ? 2 : 1;
                                else if (cipher == 2 && _aes != null) cipher = 3;
                            }
                        }
                        catch (Exception)
                        {
                            // The client closed the connection, or sent what the test doesn't expect.
                            _client.Close();
                        }
                    }
                }
                catch (Exception)
                {
                    // The listener stopped.
                }
            }

            /// <summary>
            /// Builds the reply to one request, by default an acknowledgment for the same object
            /// and address; writes get that acknowledgment.
            /// </summary>
            private Message.Parameters Answer(EthernetMessage request)
            {
                var reply = new Message.Parameters { MessageType = Message.Type.ServerToClient, CommunicationObject = request.CommunicationObject, ControllerAddress = request.ControllerAddress, MessageOperation = Message.Operation.Acknowledgment };
                var number = request.CommunicationObject;
                // Object number 0 read with Start is the version query; any other Start or
                // GetFromBlock is an object read.
                if (number.Number == 0 && request.MessageOperation == Message.Operation.Start)
                {
                    // The module's version, with bit 15 set for AES.
                    reply.MessageOperation = Message.Operation.SendTo;
                    reply.Data = BitConverter.GetBytes((ushort)(Aes ? 0x8003 : 3));
                }
                else if (request.MessageOperation == Message.Operation.Start || request.MessageOperation == Message.Operation.GetFromBlock)
                {
                    // Only block requests fail here, so the client must start again with Start,
                    // which sets the block index back to 0.
                    if (request.MessageOperation == Message.Operation.GetFromBlock && FailNextBlockReads > 0)
                    {
                        FailNextBlockReads--;
                        return Error(reply, ControllerError.UnexpectedMessage);
                    }

                    if (request.MessageOperation == Message.Operation.Start)
                    {
                        if (FailNextReads > 0)
                        {
                            FailNextReads--;
                            return Error(reply, ControllerError.Timeout);
                        }

                        // Three objects are answered from the loopback's own state rather than
                        // from Objects. The ECDH public key comes as four zero bytes plus the
                        // encoded point, and only when Aes is set; otherwise it is looked up like
                        // any other object. The nonce is fixed, and the command argument is
                        // CommandResult.
                        if (number == CommunicationObject.EcdhPublicKey && Aes) _pendingRead = new byte[4].Concat(PublicKey().Q.GetEncoded()).ToArray();
                        else if (number == CommunicationObject.VerifyAccessHash) _pendingRead = Encoding.ASCII.GetBytes("nonce");
                        else if (number == CommunicationObject.CommandArgument) _pendingRead = BitConverter.GetBytes(CommandResult);
                        else if (!Objects.TryGetValue(number, out _pendingRead)) return Error(reply, ControllerError.NonExistingCommunicationObject);
                        _readBlock = 0;
                    }

                    // A Start for at most 100 bytes is answered in one SendTo. Longer data, or any
                    // GetFromBlock, is answered with the next 100-byte block.
                    if (request.MessageOperation == Message.Operation.Start && _pendingRead.Length <= BlockDataLength)
                    {
                        reply.MessageOperation = Message.Operation.SendTo;
                        reply.Data = _pendingRead;
                    }
                    else
                    {
                        reply.MessageOperation = Message.Operation.SendToBlock;
                        reply.Data = _pendingRead.Skip(_readBlock * BlockDataLength).Take(BlockDataLength).ToArray();
                        // The block index goes out modulo 128.
                        reply.BlockIndex = (byte)(_readBlock % 128);
                        // A block is last when it reaches the end: for 300 bytes that is block 2,
                        // since 3 × 100 ≥ 300.
                        reply.IsLastBlock = (_readBlock + 1) * BlockDataLength >= _pendingRead.Length;
                        _readBlock++;
                    }
                }
                else if (request.MessageOperation == Message.Operation.SendToBlock)
                {
                    // Block 0 starts a new write. Data is appended, and the whole is stored only
                    // when the last-block flag comes.
                    if (request.BlockIndex == 0) _blockWrite.Clear();
                    _blockWrite.AddRange(request.Data);
                    if (request.IsLastBlock == true) Written(number, _blockWrite.ToArray());
                }
                else
                {
                    // Any other operation is a single-message write of the whole data.
                    Written(number, request.Data);
                }

                return reply;
            }

            private void Written(CommunicationObject number, byte[] data)
            {
                // Derives the session AES key from the client's public key. ECDH runs on secp256r1
                // with the loopback's key pair; the key is HMAC-SHA256 of the shared secret keyed
                // with the access code, and the IV is the first 16 bytes of the same HMAC over the
                // key.
                if (number == CommunicationObject.EcdhPublicKey)
                {
                    var agreement = new ECDHBasicAgreement();
                    agreement.Init(KeyPair());
                    // The first byte of the written data is skipped, and the rest decodes as a
                    // point on the curve.
                    var secret = agreement.CalculateAgreement(new ECPublicKeyParameters(Domain.Curve.DecodePoint(data.Skip(1).ToArray()), Domain)).ToByteArrayUnsigned();
                    var key = new HMACSHA256(Encoding.UTF8.GetBytes(AccessCode)).ComputeHash(secret);
                    _aes = System.Security.Cryptography.Aes.Create();
                    // Zero padding leaves aligned input at the same length, which Crypt relies on
                    // when it takes the last 16 bytes as the next IV.
                    _aes.Padding = PaddingMode.Zeros;
                    _aes.Key = key;
                    _aes.IV = new HMACSHA256(Encoding.UTF8.GetBytes(AccessCode)).ComputeHash(key).Take(16).ToArray();
                }
                else if (number == CommunicationObject.ProgramDataX)
                {
                    // Firmware data is kept per write, in arrival order, rather than in Objects.
                    ProgramData.Add(data);
                }
                else
                {
                    Objects[number] = data;
                }
            }

            /// <summary>
            /// An error reply carries the error code as four bytes.
            /// </summary>
            private static Message.Parameters Error(Message.Parameters reply, ControllerError error)
            {
                reply.MessageOperation = Message.Operation.Error;
                reply.Data = BitConverter.GetBytes((uint)error);
                return reply;
            }

            private ECPrivateKeyParameters _privateKey;
            private ECPublicKeyParameters _publicKey;

            /// <summary>
            /// Makes one key pair on first use and keeps it for the life of the loopback, so the
            /// public key that is read and the agreement use the same pair across connections.
            /// </summary>
            private ECPrivateKeyParameters KeyPair()
            {
                if (_privateKey == null)
                {
                    var generator = new ECKeyPairGenerator();
                    generator.Init(new ECKeyGenerationParameters(Domain, new SecureRandom()));
                    var pair = generator.GenerateKeyPair();
                    _privateKey = (ECPrivateKeyParameters)pair.Private;
                    _publicKey = (ECPublicKeyParameters)pair.Public;
                }

                return _privateKey;
            }

            private ECPublicKeyParameters PublicKey()
            {
                KeyPair();
                return _publicKey;
            }

            /// <summary>
            /// AES-CBC on one message; each message, either way, chains from the last block before it.
            /// </summary>
            private byte[] Crypt(byte[] data, bool encrypt)
            {
                // Counts every AES request and every AES reply.
                AesMessages++;
                var transform = encrypt ? _aes.CreateEncryptor() : _aes.CreateDecryptor();
                var result = transform.TransformFinalBlock(data, 0, data.Length);
                // The last 16 ciphertext bytes become the IV for the next message: the output when
                // encrypting, the input when decrypting. Both directions share one chain.
                _aes.IV = (encrypt ? result : data).Skip(data.Length - 16).ToArray();
                return result;
            }

            /// <summary>
            /// Loops because a stream read can return fewer bytes than asked for.
            /// </summary>
            private static byte[] Read(Stream stream, int length)
            {
                var result = new byte[length];
                for (int offset = 0; offset < length;)
                {
                    var count = stream.Read(result, offset, length - offset);
                    // A read of 0 bytes means the client closed; the exception ends that session
                    // in Serve.
                    if (count == 0) throw new IOException("closed");
                    offset += count;
                }

                return result;
            }

            public void Dispose()
            {
                // Stopping the listener makes AcceptTcpClient throw, which ends the server thread.
                _listener.Stop();
                _client?.Close();
            }

            private static ECDomainParameters CreateDomain()
            {
                // secp256r1 is the curve of the ECDH exchange with the client.
                var curve = SecNamedCurves.GetByName("secp256r1");
                return new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H, curve.GetSeed());
            }
        }
    }
}
