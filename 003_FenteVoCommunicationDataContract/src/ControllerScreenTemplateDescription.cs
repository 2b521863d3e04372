using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a screen template description.
	/// </summary>
	[DataContract]
	public class ControllerScreenTemplateDescription
	{
		/// <summary>
		/// Gets or sets the terminal code of a template. Used for selecting resource (code page) used for displaying content.
		/// </summary>
		[DataMember]
		public int TerminalCode { get; set; }

		/// <summary>
		/// Gets or sets the display code of a template. Used for comparison of supported screens.
		/// Optional.
		/// </summary>
		[DataMember]
		public int? DisplayCode { get; set; }

		/// <summary>
		/// Gets or sets the description content of a template.
		/// only in template description and definition files, without any other resources.
		/// </summary>
		[DataMember]
		public byte[] Description { get; set; }
	}
}
