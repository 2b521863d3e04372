using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Description of the additional conversion switch used in conjunction with e.g. length/liquid measurement unit.
	/// </summary>
	[DataContract]
	public class ControllerComObjectFormatSwitchDescription
	{
		/// <summary>
		/// Gets the conversion function used for the the alternative dimension recalculation.
		/// </summary>
		[DataMember]
		public ControllerConversionFunctionType ConversionFunction { get; set; }

		/// <summary>
		/// Gets  the primary dimension used for measurement.
		/// </summary>
		[DataMember]
		public ControllerName Dimension { get; set; }

		/// <summary>
		/// Gets  the alternative dimension used for measurement.
		/// </summary>
		[DataMember]
		public ControllerName DimensionAlternative { get; set; }

		/// <summary>
		/// Gets the decimal places used when primary dimension is selected
		/// </summary>
		[DataMember]
		public int DecimalPlaces { get; set; }

		/// <summary>
		/// Gets the decimal places used when alternative dimension is selected
		/// </summary>
		[DataMember]
		public int DecimalPlacesAlternative { get; set; }
	}
}
