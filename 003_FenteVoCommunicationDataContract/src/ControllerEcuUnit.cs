using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Representation of an ECUIB ECU unit.
	/// </summary>
	[DataContract]
	public class ControllerEcuUnit
	{
		/// <summary>
		/// ECU unit name.
		/// </summary>
		[DataMember]
		public ControllerName Name { get; set; }

		/// <summary>
		/// ECU unit version.
		/// </summary>
		[DataMember]
		public ControllerApplicationVersion Version { get; set; }

		/// <summary>
		/// Source SAP.
		/// </summary>
		[DataMember]
		public int? SourceAddress { get; set; }

		/// <summary>
		/// Target SAP.
		/// </summary>
		[DataMember]
		public int? TargetAddress { get; set; }
	}
}
