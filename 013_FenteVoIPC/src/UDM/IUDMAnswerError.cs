namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Answer an error occured on the server. This answer is sent as a response to various incorrect requests.
	/// </summary>
	public interface IUDMAnswerError : IIPCAnswer
	{
		#region Properties
		/// <summary>
		/// Get the request the error occured for.
		/// </summary>
		IIPCRequest Request { get; }
		/// <summary>
		/// Get human readable error message.
		/// </summary>
		string ErrorMessage { get; }
		#endregion
	}
}
