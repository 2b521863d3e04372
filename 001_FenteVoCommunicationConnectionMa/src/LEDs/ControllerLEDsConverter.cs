/*
 * Turns a controller's LED collection into serializable ControllerLED objects. It keeps only LEDs
 * whose state exists and derives each LED's on, off or blinking state from its interval pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.ConnectionManager.LEDs
{
    public static class ControllerLEDsConverter
    {
        public static List<ControllerLED> Convert(Controller.Entities.LEDs leds)
        {
            // LEDs without a state, or whose state does not exist, are dropped; ToList forces the
            // conversion, so one invalid LED makes Convert throw.
            return leds.LEDCollection.LEDList.Where(led => led.State != null && led.State.Exists).Select(ConvertLED).ToList();
        }

        private static ControllerLED ConvertLED(LED led)
        {
            return new ControllerLED
            {
                Color = led.Color,
                Meaning = led.Meaning,
                Direction = led.Direction,
                State = ConvertLEDState(led),
                IntervalOn = led.State.IntervalOn,
                IntervalOff = led.State.IntervalOff,
                Offset = led.State.Offset
            };
        }

        private static ControllerLEDState ConvertLEDState(LED led)
        {
            // Example: 500 on and 500 off gives Blink; 0 on and 1000 off gives Off.
            if (led.State.IntervalOn > 0 && led.State.IntervalOff > 0)
            {
                return ControllerLEDState.Blink;
            }

            if (led.State.IntervalOn > 0)
            {
                return ControllerLEDState.On;
            }

            if (led.State.IntervalOff > 0)
            {
                return ControllerLEDState.Off;
            }

            // Both intervals at zero has no mapping and raises an exception.
            throw new ArgumentException($"Invalid combination of intervals (IntervalOff={led.State.IntervalOff}, IntervalOn={led.State.IntervalOn}) " +
                                        $"for LED {led.Meaning} {led.Color}.");
        }
    }
}
