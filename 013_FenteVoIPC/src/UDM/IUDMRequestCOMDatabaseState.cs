namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Request COM port database state.
	/// </summary>
	public interface IUDMRequestCOMDatabaseState : IIPCRequest
	{
		#region Properties
		/// <summary>
		/// Get or set a maximum COM port number the server should check.
		/// </summary>
		byte MaxNumPorts { get; set; }
		#endregion
	}
}
