using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	///Represents a COM port info.
	///<param name="Name">Name of the port.</param>
	///<param name="Description">Description of the port.</param>
	/// </summary>
	[DataContract]
	public class ControllerComPortInfo
	{
		/// <summary>
		/// Name of the port.
		/// </summary>
		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Description of the port.
		/// </summary>
		[DataMember]
		public string Description { get; set; }
	}
}
