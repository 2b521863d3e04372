namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Request to claim or unclaim a specific COM port to or from the UDM COM database.
	/// </summary>
	public interface IUDMRequestClaimCOMDatabase : IIPCRequest
	{
		#region Properties
		/// <summary>
		/// Get or set a claimed COM port number.
		/// </summary>
		int COMPortNumber { get; set; }
		/// <summary>
		/// Get or set a flag indicating if a newly created COM database entry should be automatically claimed.
		/// </summary>
		bool AutoClaim { get; set; }
		#endregion
	}
}
