/*
 * Maps each timeout mode to a duration and returns it in whole milliseconds; an unmapped mode
 * throws KeyNotFoundException.
 */
namespace FenteVo.Communication.Core
{
    using System;
    using System.Collections.Generic;

    public class TimeoutSettings
    {
        public Dictionary<TimeoutMode, TimeSpan> Values { get; }

        public TimeoutSettings(Dictionary<TimeoutMode, TimeSpan> values)
        {
            Values = values;
        }

        public int GetValueInMs(TimeoutMode mode)
        {
            return (int) Values[mode].TotalMilliseconds;
        }
    }
}
