using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller history column description.
	/// </summary>
	[DataContract]
	public class ControllerHistoryColumnDescription
	{
		/// <summary>
		/// Object placed in a column (with min/max/conversation group...)
		/// </summary>
		[DataMember]
		public ControllerComObject ComObject { get; set; }

		/// <summary>
		/// The name of the column (translated)
		/// </summary>
		[DataMember]
		public ControllerName Name { get; set; }
	}
}
