namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Answer to a request to remove USB devices.
	/// </summary>
	public interface IUDMAnswerRemoveUSBDevices : IIPCAnswer
	{
	}
}
