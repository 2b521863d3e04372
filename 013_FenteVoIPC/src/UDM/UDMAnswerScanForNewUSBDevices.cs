using System;

namespace FenteVo.IPC.UDM
{
	/// <summary>
	/// Answer to a request to scan for new USB devices.
	/// </summary>
	[Serializable]
	public class UDMAnswerScanForNewUSBDevices : IPCAnswer, IUDMAnswerScanForNewUSBDevices
	{
		#region Constructors
		/// <summary>
		/// Initializes a new instance of the UDMAnswerScanForNewUSBDevices class.
		/// </summary>
		public UDMAnswerScanForNewUSBDevices()
			: base()
		{
		}
		#endregion
	}
}
