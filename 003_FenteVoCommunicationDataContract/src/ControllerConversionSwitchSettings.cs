using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Wire structure representing global conversion switch setting.
	/// </summary>
	[DataContract]
	public class ControllerConversionSwitchSettings
	{
		/// <summary>
		/// Value of global conversion switch. Returns selected switch value for electronic unit if available. Otherwise returns value of the next class.
		/// </summary>
		[DataMember]
		public Dictionary<ControllerConversionGroupType, int?> GlobalConversionSwitch { get; set; }
	}
}
