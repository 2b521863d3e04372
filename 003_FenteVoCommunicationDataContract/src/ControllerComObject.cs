using FenteVo.GlobalShared;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller object (sensor, setpoint or other controller object).
	/// </summary>
	[DataContract(IsReference = true)]
	[KnownType(typeof(ControllerSetpoint))]
	[KnownType(typeof(ControllerValue))]
	public abstract class ControllerComObject
	{
		/// <summary>
		/// Gets the base-dimension used for conversion of the switch values.
		/// </summary>
		[DataMember]
		public ControllerConversionGroupType ConversionGroup { get; set; }

		/// <summary>
		/// Additional conversion switch description.
		/// </summary>
		[DataMember]
		public ControllerComObjectFormatSwitchDescription ConversionFormatSwitchDescription { get; set; }

		/// <summary>
		/// Gets the conversion switch value.
		/// </summary>
		[DataMember]
		public int? ConversionSwitchInternalValue { get; set; }

		/// <summary>
		/// Gets the internal data type of the object.
		/// </summary>
		[DataMember]
		public ControllerDataType DataType { get; set; }

		/// <summary>
		/// Gets the data length of the object.
		/// </summary>
		[DataMember]
		public int DataLength { get; set; }

		/// <summary>
		/// Gets the decimal places.
		/// </summary>
		[DataMember]
		public int DecimalPlaces { get; set; }

		/// <summary>
		/// Gets the primary dimension of the object.
		/// </summary>
		[DataMember]
		public ControllerDimension Dimension { get; set; }

		/// <summary>
		/// Gets the upper limit of the object's value.
		/// </summary>
		[DataMember]
		public ControllerComObjectLimit HighLimit { get; set; }

		/// <summary>
		/// Gets the lower limit of the object's value.
		/// </summary>
		[DataMember]
		public ControllerComObjectLimit LowLimit { get; set; }

		/// <summary>
		/// Gets the identifier of the object.
		/// </summary>
		[DataMember]
		public ControllerName Name { get; set; }

		/// <summary>
		/// Gets the unique identifier of the object.
		/// </summary>
		[DataMember]
		public int Number { get; set; }

		/// <summary>
		/// Gets the set of possible object values.
		/// </summary>
		[DataMember]
		public ControllerNameCollection StringList { get; set; }
	}
}
