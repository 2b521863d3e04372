using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represendts application version.
	/// </summary>
	[DataContract]
	public class ControllerApplicationVersion
	{
		/// <summary>
		/// The Major component of the controller version.
		/// </summary>
		[DataMember]
		public int Major { get; set; }

		/// <summary>
		/// The Minor component of the controller version.
		/// </summary>
		[DataMember]
		public int Minor { get; set; }

		/// <summary>
		/// The patch number of the controller version.
		/// Optional component of the controller version.
		/// </summary>
		[DataMember]
		public int? Patch { get; set; }

		/// <summary>
		/// The build number of the controller version.
		/// Optional component of the controller version.
		/// </summary>
		[DataMember]
		public int? Build { get; set; }
	}
}
