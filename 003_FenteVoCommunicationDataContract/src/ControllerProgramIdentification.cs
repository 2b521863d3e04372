using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller program's identification.
	/// </summary>
	[DataContract]
	public class ControllerProgramIdentification
	{
		/// <summary>
		/// The unique program identitifier.
		/// </summary>
		[DataMember]
		public int ProgramCode { get; set; }

		/// <summary>
		/// The program name.
		/// </summary>
		[DataMember]
		public string ProgramName { get; set; }

		/// <summary>
		/// The program version.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion Version { get; set; }
	}
}
