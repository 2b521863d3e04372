using System.Collections.Generic;

namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Interface representing USB device.
	/// </summary>
	public interface IUDMUSBDevice
	{
		#region Properties
		/// <summary>
		/// Get COM port state.
		/// </summary>
		UDMCOMPortState COMPortState { get; }
		/// <summary>
		/// Get COM port number.
		/// </summary>
		int COMPortNumber { get; }
		/// <summary>
		/// Get COM port name as is shown in Device manager e.g. COM3.
		/// </summary>
		string COMPortName { get; }
		/// <summary>
		/// Get device instance ID.
		/// </summary>
		string DeviceInstanceID { get; }
		/// <summary>
		/// Get device description.
		/// </summary>
		string DeviceDescription { get; }
		/// <summary>
		/// Get list of USB COM ports with the same instance ID as this device has.
		/// </summary>
		List<UDMUSBDevice> ConflictDevices { get; }
		#endregion
	}
}
