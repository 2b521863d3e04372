using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a remote control entry
	/// </summary>
	[DataContract]
	public class ControllerRemoteControl
	{
		/// <summary>
		/// Gets the name of the remote control - i.e. name of the object used for control.
		/// </summary>
		[DataMember]
		public ControllerName Name { get; set; }

		/// <summary>
		/// Gets a value indicating whether the force value of the object is active.
		/// </summary>
		[DataMember]
		public bool? Value { get; set; }

		/// <summary>
		/// Gets the index corresponding to the name of the remote control - used when accessing the controller.
		/// </summary>
		[DataMember]
		public uint Index { get; set; }
	}
}
