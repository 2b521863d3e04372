using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents an unit.
	/// </summary>
	/// <param name="Name">Unit of measurement.</param>
	[DataContract]
	public class ControllerDimension
	{
		/// <summary>
		/// Unit of measurement.
		/// </summary>
		[DataMember]
		public ControllerName Name { get; set; }
	}
}
