/*
 * Names fixed, non-contiguous numeric codes; System.ComponentModel supplies the Description
 * attribute that gives some members alternate text.
 */
using System.ComponentModel;

namespace FenteVo.Controller.Configuration
{
    public enum PrefixName
    {
        /// <summary>
        /// Every value is explicit and gaps occur, so each code must stay unchanged.
        /// </summary>
        Warning = 5,
        Shutdown = 6,
        SlowStop = 7,
        LowPower = 8,
        FailSensor = 9,
        OffLoad = 28,
        BrkOpenAndCoolDown = 29,      
        MainsProtection = 30,
        [Description("HstOnl")]
        HistRecOnly = 37,
        AlarmListIndication = 42,
        AlarmListIndicationAndHist = 43,

        [Description("ECU")]
        EngineControlUnit = 44,

        BreakerOpen = 45
    }
}
