using System;

namespace FenteVo.WinSystem.COMPortDB
{
    /// <summary>
    /// The COM port database (msports ComDB), which records the COM port numbers in use.
    /// </summary>
    public static class SystemCOMPortDB
    {
        /// <summary>
        /// Highest port number the database arbitrates (COMDB_MAX_PORTS_ARBITRATED).
        /// </summary>
        private const int MAX_PORT_NUMBER = 4096;

        /// <summary>
        /// The state of ports 1 to maxCOMPorts, or fewer when the database is smaller.
        /// </summary>
        public static SystemCOMPortStatusList GetCOMPortStatusList(byte maxCOMPorts)
        {
            IntPtr hComDB = Open();
            try
            {
                uint maxPortsReported;
                int result = Win32.ComDBGetCurrentPortUsage(hComDB, null, 0, Win32.CDB_REPORT_BYTES, out maxPortsReported);
                byte[] usage = new byte[Math.Min(maxPortsReported, maxCOMPorts)];
                if (result == 0)
                {
                    result = Win32.ComDBGetCurrentPortUsage(hComDB, usage, (uint)usage.Length, Win32.CDB_REPORT_BYTES, out maxPortsReported);
                }
                if (result != 0)
                {
                    throw new SystemCOMPortDBException(SystemCOMPortDBExceptionType.ComDBGetCurrentPortUsage, result);
                }

                SystemCOMPortStatusList statusList = new SystemCOMPortStatusList();
                for (int i = 0; i < usage.Length; i++)
                {
                    statusList.Add(new SystemCOMPortDBItem(i + 1, usage[i] != 0 ? SystemCOMPortDBItemState.InUse : SystemCOMPortDBItemState.NotInUse));
                }
                return statusList;
            }
            finally
            {
                Win32.ComDBClose(hComDB);
            }
        }

        /// <summary>
        /// Marks the port number as in use; a port already in use is not claimed again.
        /// </summary>
        public static void ClaimPort(int portNumber)
        {
            if (portNumber < 1 || portNumber > MAX_PORT_NUMBER)
            {
                throw new SystemCOMPortDBException(SystemCOMPortDBExceptionType.ClaimPortNumberOutOfRange);
            }

            IntPtr hComDB = Open();
            try
            {
                bool forced;
                int result = Win32.ComDBClaimPort(hComDB, (uint)portNumber, false, out forced);
                if (result != 0)
                {
                    throw new SystemCOMPortDBException(SystemCOMPortDBExceptionType.ClaimPort, result);
                }
            }
            finally
            {
                Win32.ComDBClose(hComDB);
            }
        }

        private static IntPtr Open()
        {
            IntPtr hComDB;
            int result = Win32.ComDBOpen(out hComDB);
            if (result != 0)
            {
                throw new SystemCOMPortDBException(SystemCOMPortDBExceptionType.ComDBOpen, result);
            }
            return hComDB;
        }
    }
}
