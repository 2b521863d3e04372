using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents an entry in the controller alarm list.
	/// </summary>
	[DataContract]
	public class ControllerAlarm
	{
		/// <summary>
		/// Color to be used for displaying the item.
		/// </summary>
		[DataMember]
		public ControllerAlarmRecordColorMode ColorMode { get; set; }

		/// <summary>
		/// (Optional) Failure mode identifier, if present in the carrying CanOpen message.
		/// </summary>
		[DataMember]
		public byte? FailureModeIdentifier { get; set; }

		/// <summary>
		/// (Optional) ECU error code encoded in the carrying CanOpen message.
		/// </summary>
		[DataMember]
		public uint? FaultCode { get; set; }

		/// <summary>
		/// Record state. Set to <c>true</c>, when the record has to be displayed as an active alarm.
		/// </summary>
		[DataMember]
		public bool IsActive { get; set; }

		/// <summary>
		/// Confirmed state. Set to <c>true</c>, when the alarm was already confirmed.
		/// </summary>
		[DataMember]
		public bool IsConfirmed { get; set; }

		/// <summary>
		/// The alarm kind.
		/// </summary>
		[DataMember]
		public ControllerDiagnosticCode? Kind { get; set; }

		/// <summary>
		/// (Optional) The occurrence count encoded in the carrying CanOpen message.
		/// </summary>
		[DataMember]
		public byte? Occurred { get; set; }

		/// <summary>
		/// Controller's screen prefix. Note: the value of the dynamic part of the prefix may be not valid (it does not matter, because the static part of the complete prefix is assembled inside the controller and is placed in the text format of the record content).
		/// </summary>
		[DataMember]
		public ControllerName Prefix { get; set; }

		/// <summary>
		/// Controller's alarm list protection level. NOTE: This value is for the controller part only (it does not matter that the controller can send also <see cref="Source"/> back for highlighting <see cref="ControllerAlarmList.Records"/> corresponding to the ECU alarm lists).
		/// </summary>
		[DataMember]
		public byte ProtectionLevel { get; set; }

		/// <summary>
		/// Controller's screen reason. Note: the value of the dynamic part of the reason may be not valid (it does not matter, because the static part of the complete reason is assembled inside the controller and is placed in the text format of the record content).
		/// </summary>
		[DataMember]
		public ControllerName Reason { get; set; }

		/// <summary>
		/// (Optional) <see cref="ControllerAlarmList.Records"/> hilite request sent by the ECU alarm list, if additional alarm list from ECU Unit is available.
		/// </summary>
		[DataMember]
		public byte? Source { get; set; }

		/// <summary>
		/// (Optional) ECU unit (port) index, if additional alarm list from ECU Unit is available.
		/// </summary>
		[DataMember]
		public int? EcuUnitIndex { get; set; }

		/// <summary>
		/// (Optional) ECU unit (port) name, if additional alarm list from ECU Unit is available.
		/// </summary>
		[DataMember]
		public ControllerName EcuUnitName { get; set; }

		/// <summary>
		/// Serialized as a data member so the receiving side gets the text without recomputing it;
		/// the value is derived on every read from FailureModeIdentifier, Occurred and Source.
		/// </summary>
		[DataMember]
		public string Hint
		{
			get
			{
				// Null only when all three optional parts are missing; if any one is present, the
				// missing ones are shown as "-".
				if (FailureModeIdentifier == null && Occurred == null && Source == null)
				{
					return null;
				}
				else
				{
					// Example: FMI 3, no occurrence count, source 0 gives "FMI:3; OC:-; ADR:0".
					// Boxing to object lets the number and the "-" text share one conditional.
					return $"FMI:{(FailureModeIdentifier.HasValue ? (object)FailureModeIdentifier : "-")}; OC:{(Occurred.HasValue ? (object)Occurred : "-")}; ADR:{(Source.HasValue ? (object)Source : "-")}";
				}
			}
			// Incoming values are discarded, so after deserialization the text is always rebuilt
			// from the other members.
			set
			{
				//Just empty implementation to make this property Serializable over WCF (supporting Get+Set)
			}
		}

		/// <summary>
		/// Derived from FaultCode on every read; an assigned value is never stored.
		/// </summary>
		[DataMember]
		public string ReasonAsCode
		{
			get
			{
				if (FaultCode == null)
				{
					return null;
				}
				else
				{
					// Example: FaultCode 1234 gives "ECU FC: 001234 (004D2h)", six decimal digits
					// and five hex digits, zero padded; wider codes are not cut.
					return $"ECU FC: {FaultCode:D6} ({FaultCode:X5}h)";
				}
			}
			set
			{
				//Just empty implementation to make this property Serializable over WCF (supporting Get+Set)
			}
		}
	}
}
