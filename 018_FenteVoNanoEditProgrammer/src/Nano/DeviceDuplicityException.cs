/*
 * Thrown when device filtering matches more than one device; NumDevices holds how many matched.
 */
using System;

namespace FenteVo.NanoEdit.Programmer.Nano
{
    public class DeviceDuplicityException : ApplicationException
    {
        public readonly int NumDevices;

        public DeviceDuplicityException(int aCount)
        {
            NumDevices = aCount;
        }
    }
}
