/*
 * Settable pair of a controller type and a client identifier.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager.Database
{
	public class LegitimateConnection
	{
		public ControllerType ControllerType { get; set; }

		public string ClientIdentifier { get; set; }
	}
}
