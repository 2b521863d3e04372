using System.Collections.Generic;

namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Answer COM ports database state.
	/// </summary>
	public interface IUDMAnswerCOMDatabaseState : IIPCAnswer
	{
		#region Properties
		/// <summary>
		/// Get a list of COM ports marked in the database (Virtual and USB).
		/// </summary>
		List<IUDMCOMDatabaseItem> Items { get; }
		#endregion
	}
}
