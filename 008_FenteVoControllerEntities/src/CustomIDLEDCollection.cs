/*
 * Decodes ID-family LEDs from one 32-bit word, giving each LED in LEDList five bits in list order:
 * two for the blink state, then three for the color. Subclasses must fill LEDList in
 * ReadDefinition first, because list order alone fixes which bits each LED takes. The decoded
 * color replaces the one set in the definition.
 */
using System;
using System.IO;

using FenteVo.Cooperation;

namespace FenteVo.Controller.Entities
{
    public abstract class CustomIDLEDCollection : LEDCollection
    {
        public override void ReadStates(MemoryStream memoryStream)
        {
            // Six LEDs use bits 0 to 29; a seventh would need bits 30 to 34, past the end of the
            // word.
            if (LEDList.Count > 6)
            {
                throw new ArgumentException();
            }

            UInt32 data = new BinaryReader(memoryStream).ReadUInt32();

            Int32 startBitIndex = 0;
            foreach (var led in LEDList)
            {
                // Two state bits give a value from 0 to 3; for example, the first bit clear and
                // the second set give 2, which GetState turns into fast blinking.
                led.State = GetState((BitsOperator.GetBit(data, startBitIndex) ? 1 : 0) +
                                     (BitsOperator.GetBit(data, startBitIndex + 1) ? 2 : 0));
                startBitIndex += 2;

                // Three color bits give 0 to 7, but GetColor accepts only 0 to 3, so a set third
                // bit throws ArgumentException.
                led.Color = GetColor((BitsOperator.GetBit(data, startBitIndex) ? 1 : 0) +
                                     (BitsOperator.GetBit(data, startBitIndex + 1) ? 2 : 0) +
                                     (BitsOperator.GetBit(data, startBitIndex + 2) ? 4 : 0));
                startBitIndex += 3;
            }
        }

        protected LEDColor GetColor(Int32 data)
        {
            switch (data)
            {
                case 0:
                    return LEDColor.Black;
                case 1:
                    return LEDColor.Red;
                case 2:
                    return LEDColor.Green;
                case 3:
                    return LEDColor.Yellow;
                default:
                    throw new ArgumentException();
            }
        }

        protected LEDState GetState(Int32 data)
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
                    ledState.SetFast();
                    break;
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
