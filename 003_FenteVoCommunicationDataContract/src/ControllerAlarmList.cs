using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents content of the controller alarm list.
	/// </summary>
	[DataContract]
	public class ControllerAlarmList
	{
		/// <summary>
		/// State classification of the content of the alarm list:<br />
		/// - <see cref="ControllerAlarmList.State.NoRecords"/> - No record is present,<br />
		/// - <see cref="ControllerAlarmList.State.UnconfirmedRecords"/> - A record is present and is not confirmed yet,<br />
		/// - <see cref="ControllerAlarmList.State.ConfirmedRecords"/> - A record is present and is already confirmed.
		/// </summary>
		public enum State
		{
			/// <summary>
			/// No record is present.
			/// </summary>
			NoRecords = 0,

			/// <summary>
			/// A record is present and is not confirmed yet.
			/// </summary>
			UnconfirmedRecords = 1,

			/// <summary>
			/// A record is present and is already confirmed.
			/// </summary>
			ConfirmedRecords = 2,
		}

		/// <summary>
		/// <see cref="ControllerDiagnosticCode"/> entries, as returned by the controller. These entries can be affected by saturation in cases where there are too many alarm lists or devices.
		/// </summary>
		[DataMember]
		public List<ControllerAlarm> DiagnosticCodes { get; set; }

		/// <summary>
		/// The count of all active diagnostic codes in the controller diagnostic list and all ECU diagnostic lists when polling is turned on. There is no optional in this case and hence the list counter returned by the controller must work correctly.
		/// </summary>
		[DataMember]
		public int GlobalActiveRecordsCount { get; set; }

		/// <summary>
		/// The count of all unconfirmed diagnostic codes in the controller diagnostic list and all ECU diagnostic lists when polling is turned on. There is no optional in this case and hence the list counter returned by the controller must work correctly.
		/// </summary>
		[DataMember]
		public int GlobalNotConfirmedRecordsCount { get; set; }

		/// <summary>
		/// The count of all the diagnostic codes in the controller diagnostic list and all ECU diagnostic lists when polling is turned on. There is no optional in this case and hence the list counter returned by the controller must work correctly.
		/// </summary>
		[DataMember]
		public int GlobalRecordsCount { get; set; }

		/// <summary>
		/// State classification of the content of the alarm list:
		/// - <see cref="State.NoRecords"/> - No record is present,
		/// - <see cref="State.UnconfirmedRecords"/> - A record is present and is not confirmed yet,
		/// - <see cref="State.ConfirmedRecords"/> - A record is present and is already confirmed.
		/// </summary>
		[DataMember]
		public State GlobalState { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the controller supports extended list. Detection of extended alarm list is done by reading 3004.65 object. Extended alarm lists must support more alarms to be displayed.
		/// </summary>
		[DataMember]
		public bool IsExtendedAlarmList { get; set; }

		/// <summary>
		/// Gets or sets the Periodic Alarm selection state, when controller supports this feature, otherwise set to null.
		/// </summary>
		[DataMember]
		public bool? IsHornActive { get; set; }

		/// <summary>
		/// Gets or sets the Alarm Indication state, when controller supports this feature, otherwise set to null.
		/// </summary>
		[DataMember]
		public bool? IsAlarmIndicated { get; set; }

		/// <summary>
		/// Returned zero to N records.
		/// </summary>
		[DataMember]
		public List<ControllerAlarm> Records { get; private set; } = new List<ControllerAlarm>();
	}
}
