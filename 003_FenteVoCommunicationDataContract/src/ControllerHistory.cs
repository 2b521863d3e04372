using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller history wire structure.
	/// </summary>
	[DataContract]
	public class ControllerHistory
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ControllerHistory"/> class.
		/// </summary>
		public ControllerHistory()
		{
			// Both lists start empty and cannot be replaced from outside because their setters are
			// private.
			Columns = new List<ControllerHistoryColumnDescription>();
			// Callers fill Records alongside Columns; nothing here checks that each record matches
			// the column count.
			Records = new List<ControllerHistoryRecord>();
		}

		/// <summary>
		/// The collection of the columns of the history.
		/// </summary>
		[DataMember]
		public List<ControllerHistoryColumnDescription> Columns { get; private set; }

		/// <summary>
		/// The collection of records of the history.
		/// </summary>
		[DataMember]
		public List<ControllerHistoryRecord> Records { get; private set; }
	}
}
