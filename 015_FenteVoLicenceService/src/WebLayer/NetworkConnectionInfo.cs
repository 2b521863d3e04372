using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using FenteVo.LicenceService.PsCommunication;

namespace FenteVo.LicenceService.WebLayer
{
    /// <summary>
    /// Class for chceck avaibility network connections
    /// </summary>
    internal static class NetworkConnectionInfo
    {
        #region Constants
        /// <summary>
        /// Permissions loading from PS have priority
        /// </summary>
        private static readonly Dictionary<NetworkInterfaceType, bool> AllowedConnections;
        /// <summary>
        /// Connection type which shouldn't be used as valid
        /// </summary>
        private const string IgnoreVirtual = "virtual";
        /// <summary>
        /// Connection type which shouldn't be used as valid
        /// </summary>
        private const string IgnoreLoopbackAdapter = "virtual";
        #endregion Constants

        #region Construcror
        /// <summary>
        /// Static constructor for class
        /// </summary>
        static NetworkConnectionInfo()
        {
            // Runs once, on first use, and needs PsComm initialized by then. Setting changes are
            // not seen later. Each setting is named after the enum value, e.g. "Wireless80211",
            // and overrides IsAllowedByDefault.
            AllowedConnections = new Dictionary<NetworkInterfaceType, bool>();

            foreach (NetworkInterfaceType connType in Enum.GetValues(typeof(NetworkInterfaceType)))
                AllowedConnections.Add(connType, PsComm.GetBoolSettingsValue(connType.ToString()) ?? IsAllowedByDefault(connType));
        }
        #endregion Construcror
        #region Methods
        /// <summary>
        /// Test of exists activ network connection
        /// </summary>
        /// <returns>exists any active network connection</returns>
        internal static bool AllowedConnectionExists()
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
                return false;

            // Returns true as soon as one interface is up, is of an allowed type and has "virtual"
            // in neither its description nor its name. Types absent from the dictionary count as
            // not allowed.
            foreach (NetworkInterface connection in NetworkInterface.GetAllNetworkInterfaces())
                if ((connection.OperationalStatus == OperationalStatus.Up) &&   // is connection up
                    AllowedConnections.ContainsKey(connection.NetworkInterfaceType) &&  // exists specifing in setings
                    AllowedConnections[connection.NetworkInterfaceType] &&  // is this connection type allowed
                    !IsVirtualConnectionText(connection.Description) && !IsVirtualConnectionText(connection.Name) &&    // filtering connection with "virtual" parameters
                    !(connection.Description.Equals(IgnoreLoopbackAdapter, StringComparison.OrdinalIgnoreCase)))
                    return true;

            return false;
        }
        /// <summary>
        /// Is connectio text contains any parameters for ignore
        /// </summary>
        /// <param name="connectionText">connection text</param>
        /// <returns>is connection allowed</returns>
        private static bool IsVirtualConnectionText(string connectionText)
        {
            // Null or empty text is not treated as virtual. The match is case-insensitive anywhere
            // in the text, e.g. "Hyper-V Virtual Ethernet Adapter".
            return !string.IsNullOrEmpty(connectionText) && (connectionText.IndexOf(IgnoreVirtual, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Set which type is allowed by default
        /// </summary>
        /// <param name="connectionType">connection type</param>
        /// <returns>is connection allowed by default</returns>
        private static bool IsAllowedByDefault(NetworkInterfaceType connectionType)
        {
            // Only the Ethernet variants, token ring and Wi-Fi are on by default. Loopback,
            // tunnels, PPP, modems and all other types need an explicit setting.
            switch (connectionType)
            {
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.GigabitEthernet:
                case NetworkInterfaceType.TokenRing:
                case NetworkInterfaceType.Wireless80211:
                    return true;

                default:
                    return false;
            }
        }
        #endregion Methods
    }
}
