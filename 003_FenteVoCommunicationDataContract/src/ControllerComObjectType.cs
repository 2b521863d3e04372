/*
 * Flag bits for kinds of communication objects; None is zero, with no bit set.
 */
using System;

namespace FenteVo.Communication.DataContracts
{
    [Flags]
    public enum ControllerComObjectType : int
    {
        Value = 0x01,
        Setpoint = 0x02,
        Command = 0x04,
        Statistic = 0x08,
        None = 0,
    }
} 
