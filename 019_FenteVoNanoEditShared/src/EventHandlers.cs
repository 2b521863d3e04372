/*
 * Declares three event delegate types of the usual sender and arguments shape, for selecting a
 * configuration tree node, selecting a USB device and uploading an archive.
 */
using System.Windows.Forms;
using FenteVo.NanoEdit.Programmer;
using FenteVo.NanoEdit.UsbDevices;

namespace FenteVo.NanoEdit.Shared
{
	#region ConfigurationTreeSelectNodeEventHandler
	public delegate void ConfigurationTreeSelectNodeEventHandler(
		object sender,
		ConfigurationTreeSelectNodeEventArgs e);
	#endregion
	#region SelectUsbDeviceEventArgs
	public delegate void SelectUsbDeviceEventHandler(
		object sender,
		SelectUsbDeviceEventArgs e);
	#endregion
	#region UploadArchiveEventArgs
	public delegate void UploadArchiveEventHandler(
		object sender,
		UploadArchiveEventsArgs e);
	#endregion

}
