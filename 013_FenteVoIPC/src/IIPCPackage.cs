namespace FenteVo.IPC
{
	/// <summary>
	/// Interface representing package containing one or more IPC requests sent (one by one) to the server by the client.
	/// </summary>
	public interface IIPCPackage
	{
		#region Methods
		/// <summary>
		/// Get next request from the package. If no request is avaliable NULL is returned.
		/// </summary>
		/// <returns>Next request from the package or NULL if no request is avaliable.</returns>
		IIPCRequest NextRequest();
		/// <summary>
		/// Reset the package state to initial state. Reset makes the answers avaliable for reading, etc.
		/// </summary>
		void Reset();
		#endregion
	}
}
