using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller configuration informations.
	/// </summary>
	[DataContract]
	public class ControllerConfigurationInformation
	{
		/// <summary>
		/// The version of the configuration.
		/// </summary>
		[DataMember]
		public int ConfigurationVersion { get; set; }

		/// <summary>
		/// The version of the terminal configuration.
		/// </summary>
		[DataMember]
		public int? TerminalConfigurationVersion { get; set; }

		/// <summary>
		/// The version of the terminal configuration with fonts.
		/// </summary>
		[DataMember]
		public int? TerminalWithFontConfigurationVersion { get; set; }

		/// <summary>
		/// The controller application informations.
		/// </summary>
		[DataMember]
		public ControllerApplicationInformation Application { get; set; }

		/// <summary>
		/// The compiled controller type of the configuration.
		/// See table ControllerTypes.
		/// </summary>
		[DataMember]
		public int ControllerType { get; set; }

		/// <summary>
		/// The configuration pc program who created it.
		/// </summary>
		[DataMember]
		public ControllerProgramIdentification ConfigurationCreator { get; set; }

		/// <summary>
		/// Gets a value which indicates that the controller's configuration supports IOs shift offset setting. Otherwise false.
		/// </summary>
		[DataMember]
		public bool ConfigurationSupportsAdvancedParameters { get; set; }

		/// <summary>
		/// Gets a value which indicates that the controller's configuration supports default parameters. Otherwise false.
		/// </summary>
		[DataMember]
		public bool ConfigurationSupportsDefaultParameters { get; set; }

		/// <summary>
		/// Gets or sets the genset name optional property
		/// </summary>
		[DataMember]
		public string GensetName { get; set; }

		/// <summary>
		/// Controller configuration supports cloning of user passwords
		/// </summary>
		[DataMember]
		public bool IsUserManagementCloningSupported { get; set; }

		/// <summary>
		/// Gets or sets the application mode defines controller behavior.
		/// </summary>
		[DataMember]
		public ControllerApplicationMode ApplicationMode { get; set; }

		/// <summary>
		/// Gets or sets controller access control mode (none / legacy). When controller supports legacy access, access control (password) for some commands is checked in legacy way.
		/// </summary>
		[DataMember]
		public ControllerAccessMode AccessMode { get; set; }
	}
}
