/*
 * Defines ten LEDs for IGS controllers and decodes their states from one 32-bit word, where the
 * LED at list index i reads bit i as the high bit and bit i + 16 as the low bit of a two-bit state
 * code. The list order in ReadDefinition therefore fixes which bits each LED uses.
 */
using System;
using System.IO;

using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    public class IGSNTLEDCollection : LEDCollection
    {
        /// <summary>
        /// This is the distance between the two bits of each LED: the high bits sit in the lower
        /// half of the word and the low bits in the upper half.
        /// </summary>
        private const Int32 MaximalLED = 16;

        public override void ReadDefinition()
        {
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Gen,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Gen,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.GCB,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Bus,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.MCB,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Mains,
                Color = LEDColor.Green
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Mains,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.MCB,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.Bus,
                Color = LEDColor.Red
            });
            LEDList.Add(new LED
            {
                Meaning = LEDMeaning.GCB,
                Color = LEDColor.Red
            });
        }

        public override void ReadStates(MemoryStream memoryStream)
        {
            UInt32 data = new BinaryReader(memoryStream).ReadUInt32();

            Int32 startBitIndex = 0;
            foreach (var led in LEDList)
            {
                // Example: for the Bus green LED at index 3, bit 3 clear and bit 19 set give 0 + 1
                // = 1, which means on; bit 3 set gives slow blinking whatever bit 19 holds.
                led.State = GetState((BitsOperator.GetBit(data, startBitIndex) ? 2 : 0) +
                                     (BitsOperator.GetBit(data, startBitIndex + MaximalLED) ? 1 : 0));
                startBitIndex += 1;
            }
        }

        /// <summary>
        /// Code 0 is off and 1 is on, while both 2 and 3 become slow blinking, so this format has
        /// no fast pattern.
        /// </summary>
        private LEDState GetState(Int32 data)
        {
            LEDState ledState = new LEDState();

            switch (data)
            {
                case 0:
                    ledState.SetOff();
                    break;
                case 1:
                    ledState.SetOn();
                    break;
                case 2:
                case 3:
                    ledState.SetSlow();
                    break;
                default:
                    throw new ArgumentException();
            }

            return ledState;
        }
    }
}
