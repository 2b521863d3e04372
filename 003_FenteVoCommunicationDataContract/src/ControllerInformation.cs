using FenteVo.Controller.DataTypes;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller informations.
	/// </summary>
	[DataContract]
	public class ControllerInformation
	{
		/// <summary>
		/// Gets a value indicating if the controller is able to process commands or it is in bootstrap mode.
		/// </summary>
		[DataMember]
		public bool CanExecuteCommands { get; set; }

		/// <summary>
		/// Gets the archive's creator program identification.
		/// </summary>
		[DataMember]
		public ControllerProgramIdentification ArchiveCreator { get; set; }

		/// <summary>
		/// Gets the compiled controller type of the controller.
		/// See table ControllerTypes
		/// </summary>
		[DataMember]
		public int ControllerType { get; set; }

		/// <summary>
		/// Gets the firmware version.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion FirmwareVersion { get; set; }

		/// <summary>
		/// Gets the controller firmware version as a human-readable string. Example result is "MRS 2.1.1.3"
		/// </summary>
		[DataMember]
		public string FirmwareVersionAsString { get; set; }

		/// <summary>
		/// Gets the identification of the controller. This property returns by-passed identification for Gen-II controllers and identification obtained from controller for IL3 controllers. IL3 controller identification is a unique identification describing the controller inc. branch, firmware version, production serial number and manufacturing date.
		/// </summary>
		[DataMember]
		public ControllerIdentification Identification { get; set; }

		/// <summary>
		/// Gets the controller identification as a human-readable string.
		/// </summary>
		[DataMember]
		public string IdentificationString { get; set; }

		/// <summary>
		/// Gets the serial number of the controller, i.e. unique short identification code.
		/// </summary>
		[DataMember]
		public SerialNumber SerialNumber { get; set; }

		/// <summary>
		/// Gets the password of human interface terminal of the controller.
		/// </summary>
		[DataMember]
		public string PasswordDecode { get; set; }
	}
}
