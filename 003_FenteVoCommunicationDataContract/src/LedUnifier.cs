/*
 * Merges controller LEDs so each meaning appears at most once. UnifyLeds drops remote LEDs, groups
 * the rest by meaning, then copies a lone LED or passes a pair to UnifyTwoLeds, which picks one or
 * blends them. Every returned LED is a new object built by CopyLed.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FenteVo.Communication.ConnectionManager.LEDs;
using FenteVo.Controller.Entities;

namespace FenteVo.Communication.DataContracts
{
    public static class LedUnifier
    {
        public static List<ControllerLED> UnifyLeds(IEnumerable<ControllerLED> source)
        {
            List<ControllerLED> r = new List<ControllerLED>();

            // Remote and RemoteRequest LEDs are left out, and groups keep the order in which each
            // meaning first appears in the source.
            foreach (var ledsOfSameMeaning in source
                .Where(led => led.Meaning != LEDMeaning.RemoteRequest && led.Meaning != LEDMeaning.Remote)
                .GroupBy(led => led.Meaning))
            {
                // Three or more LEDs with one meaning throw, so the whole call fails with no
                // partial result.
                if (ledsOfSameMeaning.Count() == 1)
                {
                    r.Add(CopyLed(ledsOfSameMeaning.First()));
                }
                else if (ledsOfSameMeaning.Count() == 2)
                {
                    r.Add(UnifyTwoLeds(ledsOfSameMeaning.First(), ledsOfSameMeaning.Last()));
                }
                else
                {
                    throw new NotSupportedException("Only one or two LEDs of the same meaning are supported");
                }
            }

            return r;
        }

        private static ControllerLED UnifyTwoLeds(ControllerLED led1, ControllerLED led2)
        {
            ControllerLED r;
            var ex = new NotSupportedException("Combination of LEDs not supported");

            // Off loses to any other state: if one LED is off the other is copied, and if both are
            // off led2's copy is returned.
            if (led1.State == ControllerLEDState.Off)
            {
                r = CopyLed(led2);
            }
            else if (led2.State == ControllerLEDState.Off)
            {
                r = CopyLed(led1);
            }
            else
            {
                // Two lit LEDs merge only when state, direction, both intervals and offset all
                // match; otherwise the exception built above is thrown.
                if (led1.State == led2.State)
                {
                    if (led1.Direction == led2.Direction &&
                        led1.IntervalOn == led2.IntervalOn &&
                        led1.IntervalOff == led2.IntervalOff &&
                        led1.Offset == led2.Offset)
                    {
                        if (led1.Color == led2.Color)
                        {
                            r = CopyLed(led1);
                        }
                        else if ((led1.Color == LEDColor.Green && led2.Color == LEDColor.Red) ||
                                    (led1.Color == LEDColor.Red && led2.Color == LEDColor.Green))
                        {
                            // Green with Red in either order becomes Yellow with led1's other
                            // settings, so Green blinking plus Red blinking gives Yellow blinking.
                            r = CopyLed(led1);
                            r.Color = LEDColor.Yellow;
                        }
                        else
                        {
                            throw ex;
                        }
                    }
                    else
                    {
                        throw ex;
                    }
                }
                else
                {
                    throw ex;
                }
            }

            return r;
        }

        private static ControllerLED CopyLed(ControllerLED source)
        {
            // Any ControllerLED property not listed here is not carried into the copy.
            return new ControllerLED
            {
                Meaning = source.Meaning,
                Color = source.Color,
                Direction = source.Direction,
                IntervalOff = source.IntervalOff,
                IntervalOn = source.IntervalOn,
                Offset = source.Offset,
                State = source.State
            };
        }
    }
}
