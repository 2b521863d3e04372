using System.Collections.Generic;

namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Request to remove specified USB devices from Windows OS.
	/// </summary>
	public interface IUDMRequestRemoveUSBDevices : IIPCRequest
	{
		#region Properties
		/// <summary>
		/// Get or set a list of USB devices to be removed.
		/// </summary>
		List<UDMUSBDevice> DevicesToRemove { get; set; }
		#endregion
	}
}
