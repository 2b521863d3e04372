using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller language.
	/// </summary>
	[DataContract]
	public class ControllerLanguage
	{
		/// <summary>
		/// Gets or sets the character set number or null.
		/// </summary>
		[DataMember]
		public int? CharacterSet { get; set; }

		/// <summary>
		/// Gets or sets the date format identifier.
		/// </summary>
		[DataMember]
		public ControllerDateFormat DateFormat { get; set; }

		/// <summary>
		/// Gets or sets the locale identifier.
		/// </summary>
		[DataMember]
		public uint LocaleId { get; set; }

		/// <summary>
		/// Gets the language name (Example: 1033 English, 1029 Czech, 1031 German, etc.).
		/// </summary>
		[DataMember]
		public string Name { get; set; }
	}
}
