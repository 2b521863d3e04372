namespace FenteVo.IPC
{
	/// <summary>
	/// Interface representing a request the client sends to the server.
	/// </summary>
	public interface IIPCRequest
	{
	}
}
