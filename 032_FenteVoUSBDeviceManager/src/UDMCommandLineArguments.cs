/*
 * Turns the process arguments into two read-only properties. The constructor passes them to the
 * base parser and then sets NoGUI from the "nogui" switch and WindowHandle from the "hwnd"
 * parameter.
 */
using System;
using FenteVo.Utils;


namespace FenteVo.USBDeviceManager
{
    public class UDMCommandLineArguments : CommandLineArgumentsParser
    {
        public UDMCommandLineArguments(string[] args)
            : base(args)
        {
            this.ParseNoGUIArgument();
            this.ParseWindowHandleArgument();
        }

        private void ParseNoGUIArgument()
        {
            this.NoGUI = this.ExistsSwitch("nogui");
        }

        private void ParseWindowHandleArgument()
        {
            string hwndStr;

            if(this.ExistsParam("hwnd", out hwndStr))
            {
                // The value is parsed as a decimal unsigned 32-bit number, so "1234" gives handle
                // 1234. A non-numeric or negative value makes uint.Parse throw out of the
                // constructor.
                this.WindowHandle = new IntPtr(uint.Parse(hwndStr));

                // A number that names no existing window falls back to IntPtr.Zero, the same as an
                // absent parameter.
                if(!FenteVo.WinSystem.Win32.IsWindow(this.WindowHandle))
                    this.WindowHandle = IntPtr.Zero;
            }
            else
                this.WindowHandle = IntPtr.Zero;
        }

        public IntPtr WindowHandle
        {
            get;
            private set;
        }

        public bool NoGUI
        {
            get;
            private set;
        }
    }
}
