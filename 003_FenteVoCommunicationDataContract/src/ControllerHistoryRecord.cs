using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller history record.
	/// </summary>
	[DataContract]
	public class ControllerHistoryRecord
	{
		/// <summary>
		/// Color to be used for displaying the item.
		/// </summary>
		[DataMember]
		public ControllerHistoryRecordColorMode ColorMode { get; set; }

		/// <summary>
		/// Gets the data of the record.
		/// </summary>
		[DataMember]
		public List<byte[]> Data { get; set; }

		/// <summary>
		/// Gets or sets the controller's screen prefix.
		/// </summary>
		[DataMember]
		public ControllerName Prefix { get; set; }

		/// <summary>
		/// Gets or sets the controller's screen reason.
		/// </summary>
		[DataMember]
		public ControllerName Reason { get; set; }

		/// <summary>
		/// Gets the data of the record (translated)
		/// </summary>
		[DataMember]
		public string TextData { get; set; }

		/// <summary>
		/// Gets or sets the time stamp of the record.
		/// </summary>
		[DataMember]
		public ControllerTimeStamp TimeStamp { get; set; }
	}
}
