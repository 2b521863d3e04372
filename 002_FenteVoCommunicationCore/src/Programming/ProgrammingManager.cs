using System.Collections.Generic;
using System.IO;
using System.Threading;
using FenteVo.Communication.Core.Contexts;
using FenteVo.Communication.Core.Terminals;
using FenteVo.Controller.Common;
using FenteVo.Cooperation.IO;

namespace FenteVo.Communication.Core.Programming
{
    /// <summary>
    /// Programs a region of a controller over its connection: the flash loader is initialized with the
    /// region and data length (ProgramBeginX, followed by the identification of the data), the data
    /// goes in addressed messages (ProgramDataX), ProgramEndX ends it, and ProgramResult tells the result.
    /// </summary>
    internal class ProgrammingManager : IProgrammingManager
    {
        private const byte MessageAddressSize = 4;
        private const int ResultPollingPeriodInMs = 500;

        private readonly SynchronousConnection _connection;
        private readonly byte? _controllerAddress;
        private readonly IControllerDescription _controllerDescription;
        private readonly IContext _context;

        public ProgrammingManager(SynchronousConnection connection, byte? controllerAddress,
            IControllerDescription controllerDescription, IContext context)
        {
            _connection = connection;
            _controllerAddress = controllerAddress;
            _controllerDescription = controllerDescription;
            _context = context;
        }

        public void WriteConfiguration(byte[] configuration)
        {
            Program(0, (byte)RegionTypeForCategory0.ControllerConfiguration,
                ProgrammingBlockCollection.Load(_controllerDescription.ConfigurationAddressLow, configuration), null);
            Reconnect(_controllerDescription.ConfigurationReconnectDelay, _controllerDescription.ConfigurationTryReconnectSooner);
            // The controller starts again with the new configuration, so its users log in again.
            _connection.ReenterPassword();
        }

        public void WriteFirmware(byte[] firmware, SpiSlot? spiSlot)
        {
            RegionTypeForCategory0 regionType;
            switch (spiSlot)
            {
                case SpiSlot.A: regionType = RegionTypeForCategory0.SpiSlotAFirmware; break;
                case SpiSlot.B: regionType = RegionTypeForCategory0.SpiSlotBFirmware; break;
                case SpiSlot.AB: regionType = RegionTypeForCategory0.SpiSlotAAndBFirmware; break;
                default: regionType = RegionTypeForCategory0.ControllerFirmware; break;
            }

            // A firmware comes as an S-record file or as an encrypted image.
            if (firmware.Length > 0 && firmware[0] == 'S')
            {
                Program(0, (byte)regionType, ProgrammingBlockCollection.Load(MotorolaSRecordCollection.Load(new MemoryStream(firmware))), null);
            }
            else
            {
                var encryptedFirmware = new EncryptedFirmware();
                encryptedFirmware.Load(firmware);
                Program(0, (byte)regionType, ProgrammingBlockCollection.Load(0, encryptedFirmware.Firmware), encryptedFirmware);
            }

            Reconnect(_controllerDescription.FirmwareReconnectDelay, _controllerDescription.FirmwareTryReconnectSooner);
        }

        public void WriteFirmware(byte[] firmware, TerminalIdentification terminalIdentification)
        {
            // A terminal is a region of category 1, named by its instance on the terminal bus.
            var deviceData = new DeviceDataBlock(terminalIdentification.TerminalId);
            deviceData.Load(firmware);
            Program(1, terminalIdentification.TerminalInstance, ProgrammingBlockCollection.Load(0, deviceData.Firmware), deviceData);
        }

        /// <summary>
        /// Writing the configuration that the controller has starts it again.
        /// </summary>
        public void ResetController(byte[] configuration)
        {
            WriteConfiguration(configuration);
        }

        private void Program(byte regionCategory, byte regionType, ProgrammingBlockCollection blocks, ProgrammingDataBlock identification)
        {
            var begin = new List<byte>(new ProgrammingInitialization
            {
                RegionCategory = regionCategory,
                RegionType = regionType,
                DataLength = blocks.DataLength
            }.ToBytes());
            identification?.WriteIdentificationTo(begin);
            _connection.WriteObject(CommunicationObject.ProgramBeginX, _controllerAddress, begin.ToArray(), _context);

            new ProgrammingBlockWriter(_connection, CommunicationObject.ProgramDataX,
                _connection.MaxClientToServerDataLength - MessageAddressSize, MessageAddressSize, _context).Write(blocks, _controllerAddress);

            _connection.WriteObject(CommunicationObject.ProgramEndX, _controllerAddress, new byte[1], _context);

            ProgrammingResultCode result;
            while ((result = (ProgrammingResultCode)System.BitConverter.ToUInt16(
                       _connection.ReadObject(CommunicationObject.ProgramResult, _controllerAddress, _context), 0)) == ProgrammingResultCode.InProgress)
            {
                Thread.Sleep(ResultPollingPeriodInMs);
            }

            ConnectionException.ThrowIfFails(result);
        }

        /// <summary>
        /// The controller starts again after programming; a TCP connection is opened again after the
        /// delay (in ms) or, when it may try sooner, as soon as the controller answers.
        /// </summary>
        private void Reconnect(int delayInMs, bool tryReconnectSooner)
        {
            if (!(_connection is EthernetConnection ethernetConnection))
            {
                return;
            }

            ethernetConnection.PauseReconnectingAndSync();
            try
            {
                var start = System.Environment.TickCount;
                do
                {
                    Thread.Sleep(tryReconnectSooner ? System.Math.Min(delayInMs, 1000) : delayInMs);
                } while (!ethernetConnection.ReconnectIfNeeded(true) && tryReconnectSooner && System.Environment.TickCount - start < delayInMs);
            }
            finally
            {
                ethernetConnection.ContinueReconnecting();
            }
        }
    }
}
