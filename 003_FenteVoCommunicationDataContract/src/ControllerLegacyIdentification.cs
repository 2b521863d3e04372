using FenteVo.GlobalShared;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represents a controller legacy identification.
	/// </summary>
	[DataContract]
	public class ControllerLegacyIdentification : ControllerIdentification
	{
		/// <summary>
		/// Gets or sets the dongle EEPROM bytes.
		/// </summary>
		[DataMember]
		public byte[] DongleEeprom { get; set; }

		/// <summary>
		/// Gets or sets the dongle features.
		/// </summary>
		[DataMember]
		public ControllerIdentificationFeatures DongleFeatures { get; set; }

		/// <summary>
		/// Gets or sets the identification chip EEPROM.
		/// </summary>
		[DataMember]
		public ControllerIdentificationEeprom IdentificationChipEeprom { get; set; }

		/// <summary>
		/// Gets or sets the identification chip features.
		/// </summary>
		[DataMember]
		public ControllerIdentificationFeatures IdentificationChipFeatures { get; set; }
	}
}
