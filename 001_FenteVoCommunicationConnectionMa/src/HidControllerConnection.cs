namespace FenteVo.Communication.ConnectionManager
{
    /// <summary>
    /// Holds information about a controller connection using HID/USB HID.
    /// </summary>
    public class HidControllerConnection : ControllerConnection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HidControllerConnection"/> class.
        /// </summary>
        internal HidControllerConnection(ConnectionProxy proxy, ConnectionInfo connectionInfo)
            : base(proxy, connectionInfo)
        {
            // Copied from the info at construction, so it stays fixed for the life of the
            // connection.
            HidDeviceDescription = connectionInfo.HidDeviceDescription;
        }

        /// <summary>
        /// Gets HID device description used in the connection.
        /// </summary>
        public HidDeviceDescription HidDeviceDescription { get; }
    }
}
