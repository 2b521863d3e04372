/*
 * Holds fixed English captions and messages for the device list view, client error dialogs, the
 * waiting dialog and the repair prompt; as C# constants, their values are copied into each place
 * that reads them.
 */
namespace FenteVo.USBDeviceManager
{
  /// <summary>
  /// A class for dictionary texts.
  /// </summary>
  internal class USBDeviceManagerTexts
  {
    public const string DeviceListViewConflictToolTipTitle = "Devices in conflict";
    public const string DeviceListViewConflictOK = "OK";
    public const string DeviceListViewConflictERROR = "ERROR";
    /// <summary>
    /// The database column reuses "OK" and "ERROR" in separate constants, and adds "N/A" for an
    /// unknown state.
    /// </summary>
    public const string DeviceListViewDatabaseOK = "OK";
    public const string DeviceListViewDatabaseERROR = "ERROR";
    public const string DeviceListViewDatabaseUNKNOWN = "N/A";

    public const string UDMClientErrorDialogTitle = "Error";
    public const string UDMClientAnswerErrorDialogTitle = "Server error";
    /// <summary>
    /// Parts A and B end with ": ", ready for a value to follow each.
    /// </summary>
    public const string UDMClientAnswerErrorDialogMessageA = "Error while executing request: ";
    public const string UDMClientAnswerErrorDialogMessageB = "Error message: ";

    public const string WaitingDialogTitle = "USB device checking";
    public const string WaitingDialogMessageConnecting = "(Connecting to server...)";
    public const string WaitingDialogMessageSending = "(Sending request to server...)";
    public const string WaitingDialogMessageRetreiving = "(Waiting for answer from server...)";

    public const string USBDeviceErrorFoundDialogTitle = "FenteVo USB device error";
    public const string USBDeviceErrorFoundDialogMessage = "FenteVo USB device error found. Do you want to repair it now?";

  }
}
