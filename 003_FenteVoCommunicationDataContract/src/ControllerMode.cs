using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller mode.
	/// </summary>
	[DataContract]
	public class ControllerMode
	{
		/// <summary>
		/// List of available states to set to within the mode EnumBinary.
		/// </summary>
		[DataMember]
		public ControllerNameCollection AvailableModes { get; set; }

		/// <summary>
		/// Sets mode pattern to set into the controller.
		/// </summary>
		[DataMember]
		public byte RequiredMode { get; set; }

		/// <summary>
		/// Gets the current mode state of the current controller as a single bitwise value.
		/// </summary>
		[DataMember]
		public byte CurrentMode { get; set; }

		/// <summary>
		/// Gets a value indicating whether mode changing switch is enabled.
		/// </summary>
		[DataMember]
		public bool IsModeChangeAllowed { get; set; }
	}
}
