using System;

namespace FenteVo.WinSystem.SystemDevices
{
    /// <summary>
    /// A native device call failed; Win32Error holds the system error code where there is one.
    /// </summary>
    public class SystemDeviceException : Exception
    {
        public SystemDeviceException(SystemDeviceExceptionType exceptionType)
            : this(exceptionType, 0)
        {
        }

        public SystemDeviceException(SystemDeviceExceptionType exceptionType, int win32Error)
            : base(exceptionType + " failed" + (win32Error != 0 ? " (error " + win32Error + ")" : string.Empty))
        {
            ExceptionType = exceptionType;
            Win32Error = win32Error;
        }

        public SystemDeviceExceptionType ExceptionType { get; private set; }

        public int Win32Error { get; private set; }
    }
}
