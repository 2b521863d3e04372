namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Answer to a request to scan for new USB devices.
	/// </summary>
	public interface IUDMAnswerScanForNewUSBDevices : IIPCAnswer
	{
	}
}
