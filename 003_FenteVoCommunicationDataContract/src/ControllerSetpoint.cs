using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller setpoint.
	/// </summary>
	[DataContract]
	public class ControllerSetpoint : ControllerComObject
	{
		/// <summary>
		/// Gets the available access level to the current object. Permission level 0 - 4or 0 - 5 and 2.
		/// </summary>
		[DataMember]
		public int AccessLevel { get; set; }

		/// <summary>
		/// Gets the default setpoint value.
		/// </summary>
		[DataMember]
		public byte[] DefaultValue { get; set; }

		/// <summary>
		/// Gets the referenced force value sources
		/// </summary>
		[DataMember]
		public List<ControllerForceValueSource> ForceValueSources { get; set; }

		/// <summary>
		/// Gets a value indicating whether the current object is part of an advanced setpoints group.
		/// </summary>
		[DataMember]
		public bool? IsAdvanced { get; set; }

		/// <summary>
		/// Gets a value indicating whether the current value of the object was restored from the backup.
		/// </summary>
		[DataMember]
		public bool IsRestored { get; set; }

		/// <summary>
		/// Gets a value indicating whether the current object is synchronized.
		/// </summary>
		[DataMember]
		public bool IsSynchronized { get; set; }

		/// <summary>
		/// Gets the currently selected group latch.
		/// </summary>
		[DataMember]
		public int SelectedLatch { get; set; }

		/// <summary>
		/// Gets the collection of substitutes.
		/// </summary>
		[DataMember]
		public List<ControllerSetpoint> Substitutes { get; set; }

		/// <summary>
		/// Gets the index of switch used in conjunction with swapping of substitutes.
		/// </summary>
		[DataMember]
		public int? SubstituteSwitchNumber { get; set; }
	}
}
