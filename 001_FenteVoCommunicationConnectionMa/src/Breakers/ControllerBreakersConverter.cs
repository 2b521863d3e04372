/*
 * Builds the list of MCB and GCB breaker descriptions for a controller from its LED states and,
 * when one is available, a status word. LEDs are always decoded first. If a status word is given
 * outside init state, the status-word breakers replace the LED ones but copy over any Unsafe state
 * from the LED breaker with the same meaning. In init state every resulting breaker is forced to
 * Init with an Unknown position. The application branch passed to Convert is kept in a field
 * between calls, and LED decoding reads it to choose how a lit red LED sets the position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Communication.ConnectionManager.LEDs;
using FenteVo.Controller.Entities;
using FenteVo.Cooperation;
using FenteVo.Cooperation.Collections;

namespace FenteVo.Communication.ConnectionManager.Breakers
{
    public class ControllerBreakersConverter
    {
        /// <summary>
        /// Set at the start of each Convert and read only by the red and green LED decoding.
        /// </summary>
        private int _applicationBranch;

        public List<ControllerBreaker> Convert(IReadOnlyCollection<ControllerLED> controllerLeds, StatusDW statusDW, int applicationBranch, bool isInInitState)
        {
            _applicationBranch = applicationBranch;
            // LEDs are decoded even when the status word will replace them, because their Unsafe
            // states are copied over. An unrecognized LED combination therefore throws in every
            // case.
            var breakersFromLeds = ReadBreakersDataFromLeds(controllerLeds);

            if (statusDW != null && !isInInitState)
            {
                // ToList materializes the iterator so the Unsafe updates land on the same objects
                // that are returned. Enumerating the iterator again would create fresh breakers
                // without those updates.
                var breakersFromStatusDW = ReadBreakersDataFromStatusDW(statusDW).ToList();
                UpdateBreakersUnsafeState(breakersFromStatusDW, breakersFromLeds);

                breakersFromLeds = breakersFromStatusDW;
            }

            // With a status word in init state, the branch above is skipped, so the init values
            // are applied to the LED breakers.
            if (isInInitState)
            {
                SetInitState(breakersFromLeds);
            }

            return breakersFromLeds;
        }

        private IEnumerable<ControllerBreaker> ReadBreakersDataFromStatusDW(StatusDW statusDW)
        {
            // A breaker is produced only when its used flag is set, MCB before GCB. The status
            // word alone never yields Unsafe.
            if (statusDW.IsMcbUsed)
            {
                yield return new ControllerBreaker(BreakerMeaning.MCB)
                {
                    Position = statusDW.IsMcbClosed ? BreakerPosition.Closed : BreakerPosition.Open,
                    State = statusDW.IsMcbSynchronizing ? BreakerState.Synchronization : BreakerState.Operation
                };
            }

            if (statusDW.IsGcbUsed)
            {
                yield return new ControllerBreaker(BreakerMeaning.GCB)
                {
                    Position = statusDW.IsGcbClosed ? BreakerPosition.Closed : BreakerPosition.Open,
                    State = statusDW.IsGcbSynchronizing ? BreakerState.Synchronization : BreakerState.Operation
                };
            }
        }

        private List<ControllerBreaker> ReadBreakersDataFromLeds(IReadOnlyCollection<ControllerLED> controllerLeds)
        {
            var controllerBreakers = new List<ControllerBreaker>();

            // A null from ReadBreakerFromLeds means no LED has that meaning.
            controllerBreakers.AddIfNotNull(ReadBreakerFromLeds(controllerLeds, LEDMeaning.MCB, BreakerMeaning.MCB));
            controllerBreakers.AddIfNotNull(ReadBreakerFromLeds(controllerLeds, LEDMeaning.GCB, BreakerMeaning.GCB));

            return controllerBreakers;
        }

        private ControllerBreaker ReadBreakerFromLeds(IEnumerable<ControllerLED> controllerLeds, LEDMeaning ledMeaning, BreakerMeaning breakerMeaning)
        {
            // SingleOrDefault throws InvalidOperationException if two LEDs of the same color share
            // this meaning.
            var breakerLeds = controllerLeds.Where(led => led.Meaning == ledMeaning).ToList();
            if (!breakerLeds.Any())
            {
                return null;
            }

            var redBreakerLed = breakerLeds.SingleOrDefault(led => led.Color == LEDColor.Red);
            var greenBreakerLed = breakerLeds.SingleOrDefault(led => led.Color == LEDColor.Green);

            // Only two layouts are accepted: exactly one LED that is green, or exactly two LEDs
            // with one red and one green. Example: a single red LED, or three LEDs, throws
            // NotSupportedException.
            var isInteliLite = breakerLeds.Count == 1 && greenBreakerLed != null;
            var isInteliSysNtOrInteliGenNt = breakerLeds.Count == 2 && greenBreakerLed != null && redBreakerLed != null;

            var controllerBreaker = new ControllerBreaker(breakerMeaning);

            if (isInteliLite)
            {
                ReadInteliLiteBreakerFromLeds(controllerBreaker, greenBreakerLed);
            }
            else if (isInteliSysNtOrInteliGenNt)
            {
                ReadInteliGenSysNtBreakerFromLeds(controllerBreaker, redBreakerLed, greenBreakerLed);
            }
            else
            {
                throw new NotSupportedException("Combination of breaker LEDs does not represent any known controller.");
            }

            return controllerBreaker;
        }

        private void ReadInteliLiteBreakerFromLeds(ControllerBreaker breaker, ControllerLED breakerLed)
        {
            // On gives Closed; Off or Blink gives Open.
            breaker.Position = (breakerLed.State == ControllerLEDState.On)
                ? BreakerPosition.Closed
                : BreakerPosition.Open;

            // Direction Both takes precedence and gives Opening; otherwise Blink gives
            // Synchronization. Example: a blinking LED not pointing both ways is Open with
            // Synchronization.
            breaker.State = (breakerLed.Direction == LEDDirection.Both)
                ? BreakerState.Opening
                : (breakerLed.State == ControllerLEDState.Blink)
                    ? BreakerState.Synchronization
                    : BreakerState.Operation;
        }

        private void ReadInteliGenSysNtBreakerFromLeds(ControllerBreaker breaker, ControllerLED redLed, ControllerLED greenLed)
        {
            // The red LED chooses the case: Off is the normal case, On marks the breaker Unsafe,
            // and Blink leaves the position Unknown.
            switch (redLed.State)
            {
                case ControllerLEDState.Off:
                    breaker.Position = greenLed.State == ControllerLEDState.On
                        ? BreakerPosition.Closed
                        : BreakerPosition.Open;
                    breaker.State = greenLed.State == ControllerLEDState.Blink
                        ? BreakerState.Synchronization
                        : BreakerState.Operation;
                    break;
                case ControllerLEDState.On:
                    // When bit 7 of the branch is set, green Off gives Closed and green On or
                    // Blink gives Invalid. Otherwise green On gives Closed and anything else gives
                    // Open.
                    if (IsInteliSysNt(_applicationBranch))
                    {
                        breaker.Position = (greenLed.State == ControllerLEDState.Off)
                            ? BreakerPosition.Closed
                            : BreakerPosition.Invalid;
                    }
                    else
                    {
                        breaker.Position = greenLed.State == ControllerLEDState.On
                            ? BreakerPosition.Closed
                            : BreakerPosition.Open;
                    }

                    breaker.State = BreakerState.Unsafe;
                    break;
                case ControllerLEDState.Blink:
                    breaker.Position = BreakerPosition.Unknown;
                    // Both LEDs blinking gives Slipped; a blinking red LED with green Off or On
                    // gives Opening.
                    breaker.State = greenLed.State == ControllerLEDState.Blink
                        ? BreakerState.Slipped
                        : BreakerState.Opening;
                    break;
                default:
                    // Reached for any LED state value other than Off, On or Blink.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void UpdateBreakersUnsafeState(IEnumerable<ControllerBreaker> breakersFromStatusDW, IReadOnlyCollection<ControllerBreaker> breakersFromLeds)
        {
            foreach (var targetBreaker in breakersFromStatusDW)
            {
                // Breakers are matched by Meaning. A status-word breaker with no LED counterpart
                // keeps its state, and LED breakers without a status-word counterpart are dropped
                // from the result.
                bool anyAsUnsafe = breakersFromLeds.Any(breaker => breaker.Meaning == targetBreaker.Meaning && breaker.State == BreakerState.Unsafe);
                if (anyAsUnsafe)
                {
                    targetBreaker.State = BreakerState.Unsafe;
                }
            }
        }

        private void SetInitState(IEnumerable<ControllerBreaker> breakers)
        {
            foreach (var breaker in breakers)
            {
                // Overwrites whatever position and state were decoded.
                breaker.State = BreakerState.Init;
                breaker.Position = BreakerPosition.Unknown;
            }
        }

        private static bool IsInteliSysNt(int applicationBranch)
        {
            const int bitIndex = 7;
            // Decided by BitsOperator.GetBit on bit index 7 of the branch value, cast to uint.
            return BitsOperator.GetBit((uint)applicationBranch, bitIndex);
        }
    }
}
