using FenteVo.GlobalShared;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a periphery module.
	/// </summary>
	[DataContract]
	public class ControllerPeriphery
	{
		/// <summary>
		/// The software version of the device.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion SoftwareVersion { get; set; }

		/// <summary>
		/// The hardware version of the device.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion HardwareVersion { get; set; }

		/// <summary>
		/// The module type.
		/// </summary>
		[DataMember]
		public int ModuleType { get; set; }

		/// <summary>
		/// The module name.
		/// </summary>
		[DataMember]
		public string ModuleName { get; set; }

		/// <summary>
		/// The module address.
		/// </summary>
		[DataMember]
		public int ModuleAddress { get; set; }
	}
}
