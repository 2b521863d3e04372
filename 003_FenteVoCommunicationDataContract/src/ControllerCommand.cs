using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents an item of controller commands collection.
	/// </summary>
	[DataContract]
	public class ControllerCommand
	{
		/// <summary>
		/// It defines if command can be executed in other access mode (1-Operator, 2-Maintenance, 3-Controler Setting).
		/// </summary>
		[DataMember]
		public int AccessLevel { get; set; }

		/// <summary>
		/// Is this command statistic.
		/// </summary>
		[DataMember]
		public bool? IsStatistic { get; set; }

		/// <summary>
		/// Name of the command.
		/// </summary>
		[DataMember]
		public ControllerName Name { get; set; }

		/// <summary>
		/// Command number.
		/// </summary>
		[DataMember]
		public int Number { get; set; }

		/// <summary>
		/// Command selected latch. Meaning:<br />
		///  - 0 - simple command,<br />
		///  - 1 - lacth command activate,<br />
		///  - 2 - lacth command deactivate.
		/// </summary>
		[DataMember]
		public int SelectedLatch { get; set; }

		/// <summary>
		/// Value of the command (if this command is statistic)
		/// </summary>
		[DataMember]
		public ControllerValue StatisticValue { get; set; }
	}
}
