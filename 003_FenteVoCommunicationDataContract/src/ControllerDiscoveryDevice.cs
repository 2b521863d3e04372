using FenteVo.Controller.DataTypes;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    /// <summary>
    /// Represents a controller discovery controller (device) record.
    /// </summary>
    [DataContract]
    public class ControllerDiscoveryDevice
	{
		/// <summary>
		/// AIRGATE module identifiers listing, where slashes are used as delimiters. If communication port number is absent, standard port 23101 is used.
		/// </summary>
		[DataMember]
		public string AirgateIdentifier { get; set; }

		/// <summary>
		/// Communication port used to access the controller.
		/// </summary>
		[DataMember]
		public ushort CommunicationPort { get; set; }

        /// <summary>
        /// List of controller discovery unit records describing units connected to this device as received in initial UDP reply.
        /// </summary>
        [DataMember]
		public List<ControllerDiscoveryUnit> Units { get; set; }

		/// <summary>
		/// Firmware version. As received in initial UDP reply.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion FirmwareVersion { get; set; }

		/// <summary>
		/// Format version. As received in initial UDP reply.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion FormatVersion { get; set; }

		/// <summary>
		/// IP address of the controller.
		/// </summary>
		[DataMember]
		public IPAddress IPAddress { get; set; }

		/// <summary>
		/// Does list of controller discovery unit records describing units connected to this device contain all units?
		/// </summary>
		[DataMember]
		public bool IsControllersListComplete { get; set; }

		/// <summary>
		/// Communication based on MAC address will be used? This module ignores this field so far. It is required for back-compatibility issues.
		/// </summary>
		public string MACAddress { get; set; }

		/// <summary>
		/// Access type selected for the controller.
		/// </summary>
		[DataMember]
		public ControllerAccessType SelectedAccessType { get; set; }

		/// <summary>
		/// Unique controller ID. 32 bits as received in initial UDP reply.
		/// </summary>
		[DataMember]
		public SerialNumber SerialNumber { get; set; }

		/// <summary>
		/// Type of the controller. This member provides generic property, which can be effectively used to determine the individual specific type (bridge, wiring, bus, ...) rather than checking the real object type.
		/// </summary>
		[DataMember]
		public ControllerBridgeType Type { get; set; }
	}
}
