/*
 * Mutable implementation of IControllerDescription for one controller. It holds the controller's
 * type and name, optional identification and type-check values, and a configuration address split
 * into high and low parts. It also holds reconnect delay and early-reconnect settings for
 * configuration and firmware work, and a programming version.
 */
using FenteVo.Communication.Core.Programming;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager.Database
{
    public class ControllerDescription : IControllerDescription
    {
        public ControllerType ControllerType { get; set; }

        public string Name { get; set; }

        public uint? CommunicationStateIdentification { get; set; }

        public ushort? ControllerTypeValue { get; set; }

        public bool? ControllerTypeError { get; set; }

        public uint ConfigurationAddressHigh { get; set; }

        public uint ConfigurationAddressLow { get; set; }
    
        public int ConfigurationReconnectDelay { get; set; }

        public bool ConfigurationTryReconnectSooner { get; set; }

        public int FirmwareReconnectDelay { get; set; }

        public bool FirmwareTryReconnectSooner { get; set; }

        public int ProgrammingVersion { get; set; }
    }
}
