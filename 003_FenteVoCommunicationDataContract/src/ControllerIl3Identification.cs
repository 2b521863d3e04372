using FenteVo.Controller.DataTypes;
using FenteVo.GlobalShared;
using System.Collections;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller IL3 identification.
	/// </summary>
	[DataContract]
	public class ControllerIl3Identification : ControllerIdentification
	{
		/// <summary>
		/// Gets or sets the controller identification unique ID.
		/// </summary>
		[DataMember]
		public ControllerType ControllerId { get; set; }

		/// <summary>
		/// Gets or sets the firmware branch or null .
		/// </summary>
		[DataMember]
		public int? FirmwareBranch { get; set; }

		/// <summary>
		/// Gets or sets the application type.
		/// </summary>
		[DataMember]
		public byte ApplicationType { get; set; }

		/// <summary>
		/// Gets or sets the hardware type.
		/// </summary>
		[DataMember]
		public byte HardwareType { get; set; }

		/// <summary>
		/// Gets or sets the unique ID.
		/// </summary>
		[DataMember]
		public SerialNumber SerialNumber { get; set; }

		/// <summary>
		/// Gets or sets the hardware version.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion HardwareVersion { get; set; }

		/// <summary>
		/// Gets or sets the hardware name.
		/// </summary>
		[DataMember]
		public string HardwareName { get; set; }

		/// <summary>
		/// Gets or sets the heating foil resistance.
		/// </summary>
		[DataMember]
		public byte HeatingFoilResistance { get; set; }

		/// <summary>
		/// Gets or sets the hardware features.
		/// </summary>
		[DataMember]
		public BitArray HardwareFeatures { get; set; }

		/// <summary>
		/// Gets or sets the controller's data version.
		/// </summary>
		[DataMember]
		public byte Version { get; set; }

		/// <summary>
		/// Typical USB PID used for USB communication.
		/// </summary>
		[DataMember]
		public ushort? UsbProductId { get; set; }
	}
}
