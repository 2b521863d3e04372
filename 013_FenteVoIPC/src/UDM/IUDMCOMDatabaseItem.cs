namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Possible states for a COM port.
	/// </summary>
	public enum UDMCOMPortState
	{
		/// <summary>
		/// Unknown is the first member and therefore the default value of an uninitialized state
		/// field.
		/// </summary>
		Unknown,
		InUse,
		/// <summary>
		/// Members carry no explicit numbers; reordering changes stored values.
		/// </summary>
		NotInUse,
		/// <summary>
		/// The names the service and the program use: Claimed and Free are the database's InUse
		/// and NotInUse; ClaimedByAnother is a port claimed for another device.
		/// </summary>
		Claimed = InUse,
		Free = NotInUse,
		ClaimedByAnother
	}

	/// <summary>
	/// Interface representing a COM database item.
	/// </summary>
	public interface IUDMCOMDatabaseItem
	{
		#region Properties
		/// <summary>
		/// Get a COM port state.
		/// </summary>
		UDMCOMPortState COMPortState { get; }
		/// <summary>
		/// Get a number of COM port.
		/// </summary>
		int COMPortNumber { get; }
		#endregion
	}
}
