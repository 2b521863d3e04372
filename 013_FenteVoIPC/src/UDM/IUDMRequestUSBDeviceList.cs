namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Request a list of USB devices.
	/// </summary>
	public interface IUDMRequestUSBDeviceList : IIPCRequest
	{
	}
}
