/*
 * Describes a blink pattern as on and off intervals, each preset summing to one period of 1000,
 * with an optional Offset that shifts the pattern; a new state exists until Exists is cleared.
 */
using System;

namespace FenteVo.Controller.Entities
{
    public class LEDState 
    {
        private readonly UInt32 snakePeriod = 1000;

        public LEDState()
        {
            Exists = true;
        }

        public UInt32 IntervalOn { get; set; }
        public UInt32 IntervalOff { get; set; }
        public UInt32 Offset { get; set; }
        public Boolean Exists { get; set; }

        public void SetOn()
        {
            IntervalOn = 1000;
            IntervalOff = 0;
        }

        public void SetOff()
        {
            IntervalOn = 0;
            IntervalOff = 1000;
        }

        public void SetSlow()
        {
            IntervalOn = 600;
            IntervalOff = 400;
        }

        public void SetFast()
        {
            IntervalOn = 300;
            IntervalOff = 200;
        }

        /// <summary>
        /// Spreads count LEDs across one period: for index 2 of 4, IntervalOn is 250, IntervalOff
        /// is 750 and Offset is 500; a count of 0 throws DivideByZeroException.
        /// </summary>
        internal void SetSnake(UInt32 index, UInt32 count)
        {
            IntervalOn = snakePeriod / count;
            IntervalOff = snakePeriod - IntervalOn;
            Offset = index * snakePeriod / count;
        }
    }
}
