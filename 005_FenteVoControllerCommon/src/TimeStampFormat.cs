/*
 * Bit flags for time stamp content; values combine, so HasMilliseconds | RealTimeClock is 17.
 */
using System;

namespace FenteVo.Controller.Common
{
    [Flags]
    public enum TimeStampFormat
    {
        None = 0,
        HasMilliseconds = 1,
        PreMortem = 2,
        PreMortemFlag = 4,
        RecordIndex = 8,
        RealTimeClock = 16,
        Time = 32
    }
}
