using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Limit on the values of the object.
	/// </summary>
	[DataContract]
	public class ControllerComObjectLimit
	{
		/// <summary>
		/// A limit with a constant value.
		/// </summary>
		[DataMember]
		public int? ConstantLimit { get; set; }

		/// <summary>
		/// A limit with a string value.
		/// <see cref="ControllerComObject.StringList"/> gets the list of the available strings.
		/// </summary>
		[DataMember]
		public ControllerName StringLimit { get; set; }

		/// <summary>
		/// A limit as a value of an object.
		/// </summary>
		[DataMember]
		public ControllerComObject VariableLimit { get; set; }
	}
}
