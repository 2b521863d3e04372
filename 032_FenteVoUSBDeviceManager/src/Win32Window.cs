using System;
using System.Windows.Forms;

namespace FenteVo.USBDeviceManager
{
  /// <summary>
  /// Wrapper for Win32 window handle.
  /// Used for setting OnwerWindow property of the MessageBox.
  /// </summary>
  class Win32Window : IWin32Window
  {
    private IntPtr handle;
    /// <summary>
    /// Returns the handle given to the constructor unchanged, so MessageBox can be owned by a
    /// window that is not a Form.
    /// </summary>
    public IntPtr Handle
    {
      get { return handle; }
    }
    public Win32Window(IntPtr handle)
    {
      this.handle = handle;
    }
  }
}
