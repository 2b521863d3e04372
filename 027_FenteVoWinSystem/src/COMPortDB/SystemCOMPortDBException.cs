using System;

namespace FenteVo.WinSystem.COMPortDB
{
    /// <summary>
    /// A COM port database call failed; Win32Error holds the code the call returned.
    /// </summary>
    public class SystemCOMPortDBException : Exception
    {
        public SystemCOMPortDBException(SystemCOMPortDBExceptionType exceptionType)
            : this(exceptionType, 0)
        {
        }

        public SystemCOMPortDBException(SystemCOMPortDBExceptionType exceptionType, int win32Error)
            : base(exceptionType + (win32Error != 0 ? " failed (error " + win32Error + ")" : string.Empty))
        {
            ExceptionType = exceptionType;
            Win32Error = win32Error;
        }

        public SystemCOMPortDBExceptionType ExceptionType { get; private set; }

        public int Win32Error { get; private set; }
    }
}
