/*
 * Describes a controller for programming: type, name, two configuration address values, reconnect
 * delays and try-sooner flags for configuration and firmware writes, and a programming version.
 * IConnection.GetProgrammingManager takes it.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Communication.Core.Programming
{
    /// <summary>
    /// Interface of a controller description.
    /// </summary>
    public interface IControllerDescription
    {
        #region Properties

        ControllerType ControllerType { get; set; }

        string Name { get; set; }
        
        uint ConfigurationAddressHigh { get; set; }

        uint ConfigurationAddressLow { get;  set; }

        int ConfigurationReconnectDelay { get; set; }

        bool ConfigurationTryReconnectSooner { get; set; }

        int FirmwareReconnectDelay { get; set; }

        bool FirmwareTryReconnectSooner { get; set; }

        int ProgrammingVersion { get; set; }

        #endregion
    }
}
