using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a force value source (pair of bit-index and source-object).
	/// </summary>
	[DataContract]
	public class ControllerForceValueSource
	{
		/// <summary>
		/// Gets the force value bit index.
		/// </summary>
		[DataMember]
		public int ActivatingBitIndex { get; set; }

		/// <summary>
		/// Gets the force value source object.
		/// </summary>
		[DataMember]
		public ControllerComObject Source { get; set; }
	}
}
