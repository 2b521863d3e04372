using System.Collections.Generic;

namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Answer a list of USB devices.
	/// </summary>
	public interface IUDMAnswerUSBDeviceList : IIPCAnswer
	{
		#region Properties
		/// <summary>
		/// Get a list of USB devices.
		/// </summary>
		List<UDMUSBDevice> Items { get; }
		#endregion
	}
}
