namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Request to scan for new USB devices.
	/// </summary>
	public interface IUDMRequestScanForNewUSBDevices : IIPCRequest
	{
	}
}
