using System.Linq;
using FenteVo.IPC;

namespace FenteVo.USBDeviceManager
{
  /// <summary>
  /// Represents package of IPC requests for repairing COM database.
  /// </summary>
  public class UDMPackageRepairCOMDatabase : UDMCustomPackage
  {

    #region Constructors

    public UDMPackageRepairCOMDatabase(USBDeviceManager usbDeviceManager) :
      base(usbDeviceManager)
    { ; }

    #endregion

    #region IIPCPackage interface implementation

    /// <summary>
    /// Returns next request from the package. Returns null
    /// if there is no next request.
    /// </summary>
    /// <returns>Returns next request from the package. Returns null
    /// if there is no next request.</returns>
    public override IIPCRequest NextRequest()
    {
      // Each call advances state by one, giving the repair request first, then the device list
      // reload, then null for every later call until Reset.
      switch (state)
      {
        case 0: state++;
          return requestBuilder.CreateRequestForAutoClaimCOMDatabase();
        // The device list is requested only after the repair request, so the reloaded list
        // reflects the repaired COM database.
        case 1: state++;
          return requestBuilder.CreateRequestForUSBDeviceList();
        default: return null;
      }
    }

    #endregion

  }
}
