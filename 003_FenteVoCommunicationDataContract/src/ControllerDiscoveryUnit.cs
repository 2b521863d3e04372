using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller discovery unit record.
	/// </summary>
	[DataContract]
	public class ControllerDiscoveryUnit
	{
		/// <summary>
		/// Address of the ECU unit. Should be 0 when ECU module is connected to local RS port of parent device. Should be equal to its AIRGATE identifier if connected to serial port via Airgate. Should be equal to their IP addresses if connected to ETH bus or CAN bus (in case of the CAN2ETH module).
		/// </summary>
		[DataMember]
		public uint Address { get; set; }

		/// <summary>
		/// Controller or unit name. As received in initial UDP reply.
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Unique ECU unit object identifier. As received in initial UDP reply.
		/// </summary>
		[DataMember]
		public SerialNumber SerialNumber { get; set; }

		/// <summary>
		/// Type of the controller. As received in initial UDP reply.
		/// </summary>
		[DataMember]
		public ControllerType Type { get; set; }
	}
}
