/*
 * Codes for controller data types, sparsely numbered: 2 to 16 for numbers, dates, domain and
 * timer, then 64 to 76 for binary, time, text and address types.
 */
using System;

namespace FenteVo.Communication.DataContracts
{
    public enum ControllerDataType : int
    {
        Integer8 = 2,
        Integer16 = 3,
        Integer32 = 4,
        Unsigned8 = 5,
        Unsigned16 = 6,
        Unsigned32 = 7,
        Float = 8,
        Date = 11,
        Domain = 15,
        Timer = 16,
        Binary8 = 64,
        Binary16 = 65,
        Binary32 = 66,
        FTime = 67,
        FDate = 68,
        Char = 69,
        StringList = 70,
        ShortString = 71,
        LongString = 72,
        HugeString = 73,
        IpAddres       = 74,
        PhoneNumber    = 75,
        Email          = 76
    }
}
