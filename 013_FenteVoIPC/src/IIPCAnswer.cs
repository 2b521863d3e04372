namespace FenteVo.IPC
{
	/// <summary>
	/// Interface representing an answer the server sends back for a request.
	/// </summary>
	public interface IIPCAnswer
	{
	}
}
