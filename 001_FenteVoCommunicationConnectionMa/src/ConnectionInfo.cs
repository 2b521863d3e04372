/*
 * Carries one open request from a ConnectionManager Open method to connection creation. Create
 * builds the transport, ProxyIdentification with ControllerAddress finds an existing connection,
 * and an empty ConnectionIdentifier is later filled with a new Guid.
 */
using System;
using FenteVo.Communication.ConnectionManager.Settings;
using FenteVo.Communication.Core;

namespace FenteVo.Communication.ConnectionManager
{
	internal class ConnectionInfo
	{
		public Func<IConnection> Create { get; set; }
		public string ProxyIdentification { get; set; }
		public byte? ControllerAddress { get; set; }
		public ConnectionSettings Settings { get; set; }
		public string AccessCode { get; set; }
		public bool IsBaudRateDetectionRequired { get; set; }
		public HidDeviceDescription HidDeviceDescription { get; set; }
		public Guid ConnectionIdentifier { get; set; }
	}
}
