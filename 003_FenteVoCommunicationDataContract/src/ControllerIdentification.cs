using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
	/// <summary>
	/// Represendts a controller identification.
	/// </summary>
	[DataContract]
	[KnownType(typeof(ControllerLegacyIdentification))]
	[KnownType(typeof(ControllerIl3Identification))]
	public class ControllerIdentification
	{
	}
}
