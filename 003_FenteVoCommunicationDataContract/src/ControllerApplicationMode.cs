using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents defines the behavior of a controller or a shared application.
	/// </summary>
	[DataContract]
	[KnownType(typeof(Il3ControllerApplicationMode))]
	[KnownType(typeof(BpcControllerApplicationMode))]
	public class ControllerApplicationMode
	{
		/// <summary>
		/// The complete configuration represented as a single 8-bit unsigned integer value.
		/// </summary>
		[DataMember]
		public byte AsByte { get; set; }
	}
}
