using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents an item of group, which contains information about the controller object and its group configuration.
	/// </summary>
	[DataContract]
	public class ControllerGroupItem
	{
		/// <summary>
		/// Gets the controller object.
		/// </summary>
		[DataMember]
		public ControllerComObject ComObject { get; set; }

		/// <summary>
		/// Gets the object unit mask.
		/// </summary>
		[DataMember]
		public int Mask { get; set; }

		/// <summary>
		/// Gets a value indicating whether the item is visible in editor.
		/// </summary>
		[DataMember]
		public bool IsHidden { get; set; }
	}
}
