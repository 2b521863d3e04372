/*
 * Serializable description of one controller LED, filled in by ControllerLEDsConverter; State is
 * derived from the two intervals, not copied from the source.
 */
using System.Runtime.Serialization;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.ConnectionManager.LEDs
{
    [DataContract]
    public class ControllerLED
    {
        [DataMember]
        public LEDMeaning Meaning { get; set; }

        [DataMember]
        public ControllerLEDState State { get; set; }

        [DataMember]
        public LEDColor Color { get; set; }

        [DataMember]
        public LEDDirection Direction { get; set; }

        /// <summary>
        /// Together with IntervalOff, this decides State; both values positive means Blink.
        /// </summary>
        [DataMember]
        public uint IntervalOn { get; set; }

        [DataMember]
        public uint IntervalOff { get; set; }

        [DataMember]
        public uint Offset { get; set; }
    }
}
