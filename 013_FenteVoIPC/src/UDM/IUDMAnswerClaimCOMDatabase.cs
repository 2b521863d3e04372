namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Answer to a request to claim the COM database.
	/// </summary>
	public interface IUDMAnswerClaimCOMDatabase : IIPCAnswer
	{
	}
}
