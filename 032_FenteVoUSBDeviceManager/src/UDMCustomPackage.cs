using FenteVo.IPC;

namespace FenteVo.USBDeviceManager
{
  /// <summary>
  /// Represents custom package of IPC requests.
  /// </summary>
  public abstract class UDMCustomPackage : IIPCPackage
  {

    #region Protected fields

    /// <summary>
    /// Reference to USBDeviceManager object.
    /// </summary>
    protected USBDeviceManager usbDeviceManager;

    /// <summary>
    /// Request builder
    /// </summary>
    protected UDMRequestBuilder requestBuilder;

    /// <summary>
    /// Represents current state of request package.
    /// </summary>
    protected int state = 0;

    #endregion 

    #region Constructors

    /// <summary>
    /// The request builder is created once per package and bound to the same USBDeviceManager, so
    /// every request the package yields targets that manager.
    /// </summary>
    public UDMCustomPackage(USBDeviceManager usbDeviceManager)
    {
      this.usbDeviceManager = usbDeviceManager;
      requestBuilder = new UDMRequestBuilder(usbDeviceManager);
    }

    #endregion

    #region IIPCPackage interface implementation

    public abstract IIPCRequest NextRequest();

    /// <summary>
    /// Rewinds the state counter so NextRequest starts again from the first request; subclasses
    /// that add state must reset it too.
    /// </summary>
    public virtual void Reset()
    {
      state = 0;
    }

    #endregion

  }
}
